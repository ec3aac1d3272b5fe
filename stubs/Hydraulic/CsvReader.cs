// Stand-in for the host platform (not the real host): the CSV reader of the host's utilities.
using System.Text;

namespace FendaVia.Influx.Utils
{
    /// <summary>
    /// Reads separated values from a text reader. The first call of <see cref="ReadToEnd"/> reads
    /// the whole text; every call returns all the rows read, the header row first.
    /// </summary>
    /// <remarks>
    /// Cells may be quoted with double quotes (a doubled quote inside stands for one quote, and
    /// a quoted cell may hold the separator or line breaks). Empty lines are skipped. An unquoted
    /// empty cell at the end of a row (a row ending with the separator) is dropped.
    /// </remarks>
    public class CsvReader
    {
        private readonly TextReader reader;
        private readonly string separator;
        private List<string[]> rows;

        public CsvReader(TextReader reader, string separator)
        {
            ArgumentNullException.ThrowIfNull(reader);
            if (string.IsNullOrEmpty(separator))
            {
                throw new ArgumentException("The separator cannot be empty.", nameof(separator));
            }

            this.reader = reader;
            this.separator = separator;
        }

        /// <summary>
        /// Gets all the rows of the text, the header first.
        /// </summary>
        public IEnumerable<string[]> ReadToEnd()
        {
            if (rows == null)
            {
                rows = Parse(reader.ReadToEnd());
            }

            return rows;
        }

        private List<string[]> Parse(string text)
        {
            var result = new List<string[]>();
            var cells = new List<string>();
            var cell = new StringBuilder();
            var quoted = false;
            var cellWasQuoted = false;
            var i = 0;

            void EndCell()
            {
                cells.Add(cell.ToString());
                cell.Clear();
                cellWasQuoted = false;
            }

            void EndRow()
            {
                // A row ending with the separator has an unquoted empty last cell: drop it.
                var lastIsTrailingEmpty = cell.Length == 0 && !cellWasQuoted && cells.Count > 0;
                if (!lastIsTrailingEmpty)
                {
                    EndCell();
                }

                cell.Clear();
                cellWasQuoted = false;

                // A line with nothing on it is not a row.
                if (!(cells.Count == 1 && cells[0].Length == 0 && !lastIsTrailingEmpty) && cells.Count > 0)
                {
                    result.Add(cells.ToArray());
                }

                cells.Clear();
            }

            while (i < text.Length)
            {
                var c = text[i];
                if (quoted)
                {
                    if (c == '"')
                    {
                        if (i + 1 < text.Length && text[i + 1] == '"')
                        {
                            cell.Append('"');
                            i += 2;
                            continue;
                        }

                        quoted = false;
                        i++;
                        continue;
                    }

                    cell.Append(c);
                    i++;
                    continue;
                }

                if (c == '"' && cell.Length == 0 && !cellWasQuoted)
                {
                    quoted = true;
                    cellWasQuoted = true;
                    i++;
                    continue;
                }

                if (string.CompareOrdinal(text, i, separator, 0, separator.Length) == 0)
                {
                    EndCell();
                    i += separator.Length;
                    continue;
                }

                if (c == '\r' || c == '\n')
                {
                    EndRow();
                    i += c == '\r' && i + 1 < text.Length && text[i + 1] == '\n' ? 2 : 1;
                    continue;
                }

                cell.Append(c);
                i++;
            }

            if (cell.Length > 0 || cells.Count > 0 || cellWasQuoted)
            {
                EndRow();
            }

            return result;
        }
    }
}
