// Stand-in for the host platform (not the real host): a table of series, one per key.
using FendaVia.Influx.TimeSeries;

namespace FendaVia.Em2s.TimeSeries
{
    /// <summary>
    /// One double series per key (e.g. a model result per element id).
    /// </summary>
    public class KeyValueTableTimeSeries : TimeSeriesBase
    {
        private readonly Dictionary<string, DataSampleList<double>> table = new();

        /// <summary>Where the table's values come from (e.g. a <see cref="ModelTableDataSource"/>).</summary>
        public TimeSeriesDataSource Source { get; set; }

        public IReadOnlyCollection<string> Keys => table.Keys;

        public void Add(string key, DataSample<double> sample) => GetOrAdd(key).Add(sample);

        public void Add(string key, DateTime time, double value, bool isValid = true) =>
            GetOrAdd(key).Add(new DataSample<double>(time, value, isValid));

        /// <summary>Adds time values under a key; an empty time value is stored as a missing sample.</summary>
        public void AddRange(string key, IEnumerable<TimeValue<double>> values)
        {
            ArgumentNullException.ThrowIfNull(values);
            GetOrAdd(key).AddRange(values.Select(DataSample<double>.From));
        }

        public bool Remove(string key) => table.Remove(key);

        /// <summary>The samples of <paramref name="key"/> with start &lt;= time &lt;= end; empty for an unknown key.</summary>
        public IList<DataSample<double>> GetDataSamples(string key, DateTime start, DateTime end) =>
            table.TryGetValue(key, out var samples) ? samples.GetDataSamples(start, end) : Array.Empty<DataSample<double>>();

        /// <summary>The last valid and not missing sample of <paramref name="key"/> at or before time, or null.</summary>
        public DataSample<double> GetValidDataSample(string key, DateTime time) =>
            table.TryGetValue(key, out var samples) ? samples.GetValidDataSample(time) : null;

        private DataSampleList<double> GetOrAdd(string key)
        {
            ArgumentNullException.ThrowIfNull(key);
            if (!table.TryGetValue(key, out var samples))
            {
                samples = new DataSampleList<double>();
                table.Add(key, samples);
            }

            return samples;
        }
    }
}
