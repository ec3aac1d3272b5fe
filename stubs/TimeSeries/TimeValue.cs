// Stand-in for the host platform (not the real host): a value at a point in time.
namespace FendaVia.Influx.TimeSeries
{
    /// <summary>
    /// A value at a time. An empty time value marks a step without data; its <see cref="Value"/>
    /// is <c>default(T)</c>.
    /// </summary>
    public class TimeValue<T>
    {
        public TimeValue(DateTime time, T value)
            : this(time, value, false)
        {
        }

        protected TimeValue(DateTime time, T value, bool isEmpty)
        {
            Time = time;
            Value = isEmpty ? default : value;
            IsEmpty = isEmpty;
        }

        public DateTime Time { get; }

        public T Value { get; }

        /// <summary>True when the step holds no data (a missing value).</summary>
        public bool IsEmpty { get; }

        public static TimeValue<T> Create(DateTime time, T value) => new(time, value);

        public static TimeValue<T> CreateMissing(DateTime time) => new(time, default, true);

        public override string ToString() => IsEmpty ? $"{Time:O}: (missing)" : $"{Time:O}: {Value}";
    }
}
