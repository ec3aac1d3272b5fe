namespace FendaVia.Influx.Hydra.Configuration;

/// <summary>
/// A CSV file that a MagesV1 reader accepts: its name and the header line that gives the column
/// positions of its rows, matched as a <see cref="FileHeader"/> is.
/// </summary>
public class FileHeaderMagesV1 : FileHeader
{
    public FileHeaderMagesV1(string fileName, string header)
        : base(fileName, header)
    {
    }
}
