// Stand-in for the host platform (not the real host): quantity defaults of time series.
namespace FendaVia.Em2s.TimeSeries.Converters
{
    public static class TimeSeriesQuantityExtensions
    {
        /// <summary>
        /// Gives the series the quantity returned by <paramref name="quantity"/> when it has none;
        /// a configured quantity is kept. Does nothing for a null series.
        /// </summary>
        public static void AssignStandardQuantityIfNotConfigured(this TimeSeriesBase timeSeries, Func<Quantity> quantity)
        {
            ArgumentNullException.ThrowIfNull(quantity);
            if (timeSeries != null && timeSeries.Quantity == null)
            {
                timeSeries.Quantity = quantity();
            }
        }
    }
}
