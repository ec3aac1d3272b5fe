// Stand-in for the host platform (not the real host): date helpers used with time series.
namespace FendaVia.Em2s
{
    public static class TimeSeriesDateTimeExtensions
    {
        /// <summary>
        /// Rounds to the nearest multiple of <paramref name="step"/> counted from tick zero (so a
        /// step that divides a day rounds on midnight), halves rounding up; e.g. 10:07 gives 10:00
        /// and 10:08 gives 10:15 with a 15-minute step. The kind is kept.
        /// </summary>
        public static DateTime RoundDate(this DateTime date, TimeSpan step)
        {
            if (step <= TimeSpan.Zero)
            {
                throw new ArgumentOutOfRangeException(nameof(step), step, "The step must be positive.");
            }

            var remainder = date.Ticks % step.Ticks;
            var ticks = date.Ticks - remainder;
            if (remainder * 2 >= step.Ticks && ticks + step.Ticks <= DateTime.MaxValue.Ticks)
            {
                ticks += step.Ticks;
            }

            return new DateTime(ticks, date.Kind);
        }

        /// <summary>
        /// Drops the milliseconds, giving whole seconds; the kind is kept. Ticks below the
        /// millisecond count as noise (e.g. of a time computed from float hours): the time is first
        /// rounded to the nearest millisecond, so 10:24:59.99996 gives 10:25:00 and 10:24:59.998 gives 10:24:59.
        /// </summary>
        public static DateTime TruncateMillisecond(this DateTime date)
        {
            var ticks = date.Ticks;
            var subMillisecond = ticks % TimeSpan.TicksPerMillisecond;
            if (subMillisecond * 2 >= TimeSpan.TicksPerMillisecond && ticks - subMillisecond + TimeSpan.TicksPerMillisecond <= DateTime.MaxValue.Ticks)
            {
                ticks += TimeSpan.TicksPerMillisecond;
            }

            ticks -= ticks % TimeSpan.TicksPerMillisecond;
            return new DateTime(ticks - (ticks % TimeSpan.TicksPerSecond), date.Kind);
        }
    }
}
