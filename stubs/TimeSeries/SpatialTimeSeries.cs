// Stand-in for the host platform (not the real host): a series of grids (e.g. radar rain).
namespace FendaVia.Em2s.TimeSeries
{
    /// <summary>
    /// A series of <see cref="SpatialField"/> samples.
    /// Query: <see cref="TimeSeriesBase{T}.GetBestDataSamples"/>.
    /// </summary>
    public class SpatialTimeSeries : TimeSeriesBase<SpatialField>
    {
        public SpatialTimeSeries()
        {
        }

        public SpatialTimeSeries(string name, IEnumerable<DataSample<SpatialField>> samples = null)
        {
            Name = name;
            if (samples != null)
            {
                AddRange(samples);
            }
        }
    }
}
