// Stand-in for the host platform (not the real host): a time series sample with its quality flags.
using FendaVia.Influx.TimeSeries;

namespace FendaVia.Em2s.TimeSeries
{
    /// <summary>
    /// A sample of a time series: a time value that can be missing (no data at that time) or
    /// invalid (data flagged bad by its source).
    /// </summary>
    public class DataSample<T> : TimeValue<T>
    {
        public DataSample(DateTime time, T value, bool isValid = true)
            : base(time, value, false)
        {
            IsValid = isValid;
        }

        private DataSample(DateTime time)
            : base(time, default, true)
        {
            IsValid = false;
        }

        /// <summary>False when the source flagged the value as bad.</summary>
        public bool IsValid { get; }

        /// <summary>True when the sample has no value.</summary>
        public bool IsMissing => IsEmpty;

        public bool IsNotMissing() => !IsMissing;

        public bool IsValidAndNotMissing() => IsValid && !IsMissing;

        public static new DataSample<T> Create(DateTime time, T value) => new(time, value);

        public static DataSample<T> Create(DateTime time, T value, bool isValid) => new(time, value, isValid);

        public static new DataSample<T> CreateMissing(DateTime time) => new(time);

        /// <summary>The sample for a time value: an empty time value gives a missing sample.</summary>
        public static DataSample<T> From(TimeValue<T> timeValue)
        {
            ArgumentNullException.ThrowIfNull(timeValue);
            return timeValue as DataSample<T>
                   ?? (timeValue.IsEmpty ? CreateMissing(timeValue.Time) : new DataSample<T>(timeValue.Time, timeValue.Value));
        }

        public override string ToString() => IsValid || IsMissing ? base.ToString() : base.ToString() + " (invalid)";
    }
}
