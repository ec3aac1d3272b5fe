namespace FendaVia.Influx.Hydra.Configuration;

using System;

/// <summary>
/// A CSV file that a MagesV1 reader accepts: its name and the header line that gives the column
/// positions of its rows.
/// </summary>
/// <remarks>
/// A file is matched by name only, ignoring case. The header line of the file itself is skipped,
/// so the columns of the rows must follow this header.
/// </remarks>
public class FileHeaderMagesV1
{
    public FileHeaderMagesV1(string fileName, string header)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(fileName);
        ArgumentException.ThrowIfNullOrWhiteSpace(header);

        this.FileName = fileName;
        this.Header = header;
    }

    /// <summary>
    /// Gets the file name, without directory.
    /// </summary>
    public string FileName { get; }

    /// <summary>
    /// Gets the header line, labels separated by ";".
    /// </summary>
    public string Header { get; }
}
