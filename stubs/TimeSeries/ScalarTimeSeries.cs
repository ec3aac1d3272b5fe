// Stand-in for the host platform (not the real host): a series of numbers.
namespace FendaVia.Em2s.TimeSeries
{
    /// <summary>
    /// A series of double samples (e.g. a measured level or a daily volume).
    /// Query: <see cref="TimeSeriesBase{T}.GetValidDataSample"/>.
    /// </summary>
    public class ScalarTimeSeries : TimeSeriesBase<double>
    {
        public ScalarTimeSeries()
        {
        }

        public ScalarTimeSeries(string name, IEnumerable<DataSample<double>> samples = null)
        {
            Name = name;
            if (samples != null)
            {
                AddRange(samples);
            }
        }
    }
}
