// Stand-in for the host platform (not the real host): the time-ordered samples of a series.
using System.Collections;

namespace FendaVia.Em2s.TimeSeries
{
    /// <summary>
    /// Samples kept in time order. Several samples may share a time (e.g. a value and its later
    /// correction); they stay in the order they were added.
    /// </summary>
    public class DataSampleList<T> : IReadOnlyList<DataSample<T>>
    {
        private readonly List<DataSample<T>> samples = new();

        public int Count => samples.Count;

        public DataSample<T> this[int index] => samples[index];

        public void Add(DataSample<T> sample)
        {
            ArgumentNullException.ThrowIfNull(sample);
            // Insert after every sample at the same or an earlier time.
            var index = samples.Count;
            while (index > 0 && samples[index - 1].Time > sample.Time)
            {
                index--;
            }

            samples.Insert(index, sample);
        }

        public void AddRange(IEnumerable<DataSample<T>> items)
        {
            ArgumentNullException.ThrowIfNull(items);
            foreach (var sample in items)
            {
                Add(sample);
            }
        }

        public void Clear() => samples.Clear();

        /// <summary>Every sample with start &lt;= time &lt;= end, in time order.</summary>
        public IList<DataSample<T>> GetDataSamples(DateTime start, DateTime end)
        {
            return samples.Where(s => s.Time >= start && s.Time <= end).ToArray();
        }

        /// <summary>
        /// One sample per distinct time in [start, end]: among the samples at that time, the last
        /// added valid and not missing one, or else the last added one.
        /// </summary>
        public IList<DataSample<T>> GetBestDataSamples(DateTime start, DateTime end)
        {
            return samples
                .Where(s => s.Time >= start && s.Time <= end)
                .GroupBy(s => s.Time)
                .Select(g => g.LastOrDefault(s => s.IsValidAndNotMissing()) ?? g.Last())
                .ToArray();
        }

        /// <summary>The last valid and not missing sample at or before <paramref name="time"/>, or null.</summary>
        public DataSample<T> GetValidDataSample(DateTime time)
        {
            for (var i = samples.Count - 1; i >= 0; i--)
            {
                var sample = samples[i];
                if (sample.Time <= time && sample.IsValidAndNotMissing())
                {
                    return sample;
                }
            }

            return null;
        }

        public IEnumerator<DataSample<T>> GetEnumerator() => samples.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
