// Stand-in for the host platform (not the real host): helpers on time series samples.
namespace FendaVia.Em2s.TimeSeries
{
    public static class DataSampleExtensions
    {
        /// <summary>The sample as a sequence of one item (none for a null sample).</summary>
        public static IEnumerable<DataSample<T>> AsEnumerable<T>(this DataSample<T> sample)
        {
            if (sample != null)
            {
                yield return sample;
            }
        }
    }
}
