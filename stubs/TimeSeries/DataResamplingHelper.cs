// Stand-in for the host platform (not the real host): resampling of time values.
namespace FendaVia.Influx.TimeSeries
{
    public static class DataResamplingHelper
    {
        /// <summary>
        /// The value at <paramref name="time"/> on the straight line through the two time values.
        /// Missing when either one is empty; the earlier value when both share a time.
        /// </summary>
        public static TimeValue<double> LinearlyInterpolate(DateTime time, TimeValue<double> previous, TimeValue<double> next)
        {
            ArgumentNullException.ThrowIfNull(previous);
            ArgumentNullException.ThrowIfNull(next);

            if (previous.IsEmpty || next.IsEmpty)
            {
                return TimeValue<double>.CreateMissing(time);
            }

            var span = (next.Time - previous.Time).Ticks;
            if (span == 0)
            {
                return TimeValue<double>.Create(time, previous.Value);
            }

            var ratio = (double)(time - previous.Time).Ticks / span;
            return TimeValue<double>.Create(time, previous.Value + ((next.Value - previous.Value) * ratio));
        }
    }
}
