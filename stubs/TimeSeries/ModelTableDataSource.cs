// Stand-in for the host platform (not the real host): the data source of model result tables.
using FendaVia.Em2s.TimeSeries;

namespace FendaVia.Influx.TimeSeries
{
    /// <summary>
    /// The values of the series are written by the model's runs (one entry per model element).
    /// </summary>
    public class ModelTableDataSource : TimeSeriesDataSource
    {
    }
}
