// Stand-in for the host platform (not the real host): time series entities and their common parts.
namespace FendaVia.Em2s.TimeSeries
{
    /// <summary>
    /// Base of every time series entity (kept in the entity store like other entities).
    /// </summary>
    public abstract class TimeSeriesBase : EntityBase
    {
        /// <summary>The physical quantity of the values; null while not configured.</summary>
        public Quantity Quantity { get; set; }
    }

    /// <summary>
    /// A time series holding its own samples. A host fills it with <see cref="Add(DateTime, T, bool)"/>,
    /// <see cref="AddMissing"/> or <see cref="AddRange"/>.
    /// </summary>
    public abstract class TimeSeriesBase<T> : TimeSeriesBase
    {
        private readonly DataSampleList<T> samples = new();

        /// <summary>The samples in time order.</summary>
        public IReadOnlyList<DataSample<T>> Samples => samples;

        public void Add(DataSample<T> sample) => samples.Add(sample);

        public void Add(DateTime time, T value, bool isValid = true) => samples.Add(new DataSample<T>(time, value, isValid));

        public void AddMissing(DateTime time) => samples.Add(DataSample<T>.CreateMissing(time));

        public void AddRange(IEnumerable<DataSample<T>> items) => samples.AddRange(items);

        public void ClearSamples() => samples.Clear();

        /// <summary>Every stored sample with start &lt;= time &lt;= end, in time order.</summary>
        public IList<DataSample<T>> GetDataSamples(DateTime start, DateTime end) => samples.GetDataSamples(start, end);

        /// <summary>
        /// One sample per time in [start, end], in time order: at a time with several samples, the
        /// last added valid and not missing one wins, else the last added one (which may be missing).
        /// </summary>
        public IList<DataSample<T>> GetBestDataSamples(DateTime start, DateTime end) => samples.GetBestDataSamples(start, end);

        /// <summary>
        /// The last valid and not missing sample at or before <paramref name="time"/>, however old;
        /// null when there is none.
        /// </summary>
        public DataSample<T> GetValidDataSample(DateTime time) => samples.GetValidDataSample(time);
    }

    /// <summary>Where the values of a time series come from.</summary>
    public abstract class TimeSeriesDataSource
    {
    }

    /// <summary>A physical quantity (e.g. a flow or a water level) given to time series.</summary>
    public class Quantity
    {
        public Quantity(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public override string ToString() => Name;
    }

    /// <summary>Marks a time series property to show under its owner in the hierarchy.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ShowTimeSeriesInHierarchyAttribute : Attribute
    {
    }
}
