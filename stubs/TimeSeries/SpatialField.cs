// Stand-in for the host platform (not the real host): a grid of values (e.g. a radar rain image).
namespace FendaVia.Em2s.TimeSeries
{
    /// <summary>
    /// A grid of XLength x YLength cells; x counts columns from the west, y rows from the south.
    /// A cell without data is null.
    /// </summary>
    public class SpatialField
    {
        private readonly double?[,] cells;

        public SpatialField(int xLength, int yLength)
        {
            ArgumentOutOfRangeException.ThrowIfNegative(xLength);
            ArgumentOutOfRangeException.ThrowIfNegative(yLength);
            cells = new double?[xLength, yLength];
        }

        /// <summary>Copies the cells; the first index is x, the second y.</summary>
        public SpatialField(double?[,] values)
        {
            ArgumentNullException.ThrowIfNull(values);
            cells = (double?[,])values.Clone();
        }

        public int XLength => cells.GetLength(0);

        public int YLength => cells.GetLength(1);

        public double? this[int x, int y]
        {
            get => cells[x, y];
            set => cells[x, y] = value;
        }
    }
}
