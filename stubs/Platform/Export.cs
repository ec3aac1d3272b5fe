// Stand-in for the host platform (not the real host): configuration export (definitions kept by
// name, export files made of lines of cells, and the shared formatting rules).
using System.Globalization;
using System.Text;
using FendaVia.Em2s;
using FendaVia.Em2s.TimeSeries;

namespace FendaVia.Influx.Configuration.Export
{
    /// <summary>Turns configuration entities into export files.</summary>
    public interface IConfigurationEntityExportDefinition
    {
        List<ConfigurationExport> Export(IEnumerable<EntityBase> entities);
    }

    public interface IConfigurationExportManager
    {
        /// <summary>Registers a definition under a name; returns the manager for chaining.</summary>
        IConfigurationExportManager Register(string name, IConfigurationEntityExportDefinition definition);
    }

    /// <summary>Keeps the export definitions by name.</summary>
    public class ConfigurationExportManager : IConfigurationExportManager
    {
        // The characters no file name may hold on the platform's systems (Windows' set, which holds Unix's '/').
        private static readonly char[] InvalidFileNameChars = "<>:\"/\\|?*".Concat(Enumerable.Range(0, 32).Select(i => (char)i)).ToArray();

        private readonly Dictionary<string, IConfigurationEntityExportDefinition> definitions = new(StringComparer.Ordinal);

        public IReadOnlyDictionary<string, IConfigurationEntityExportDefinition> Definitions
        {
            get
            {
                lock (definitions)
                {
                    return new Dictionary<string, IConfigurationEntityExportDefinition>(definitions);
                }
            }
        }

        public IConfigurationExportManager Register(string name, IConfigurationEntityExportDefinition definition)
        {
            ArgumentException.ThrowIfNullOrEmpty(name);
            ArgumentNullException.ThrowIfNull(definition);

            lock (definitions)
            {
                if (!definitions.TryAdd(name, definition))
                {
                    throw new InvalidOperationException($"An export definition is already registered under '{name}'.");
                }
            }

            return this;
        }

        /// <summary>Runs every definition over <paramref name="entities"/>, in registration order.</summary>
        public List<ConfigurationExport> Export(IEnumerable<EntityBase> entities)
        {
            ArgumentNullException.ThrowIfNull(entities);
            var list = entities.ToList();
            return Definitions.Values.SelectMany(d => d.Export(list)).ToList();
        }

        /// <summary>
        /// Runs every definition over <paramref name="entities"/> and writes one file per export into
        /// <paramref name="folder"/> (created if needed): its file name, characters a file name cannot
        /// hold replaced by '_', plus ".csv"; its text is <see cref="ConfigurationExport.ToCsv"/>.
        /// Returns the paths written, in export order.
        /// </summary>
        public IReadOnlyList<string> ExportToFolder(IEnumerable<EntityBase> entities, string folder)
        {
            ArgumentException.ThrowIfNullOrEmpty(folder);

            var exports = Export(entities);
            Directory.CreateDirectory(folder);
            var paths = new List<string>();
            foreach (var export in exports)
            {
                var name = string.Concat((export.FileName ?? string.Empty).Select(c => InvalidFileNameChars.Contains(c) ? '_' : c));
                var path = Path.Combine(folder, name + ".csv");
                if (paths.Contains(path))
                {
                    throw new InvalidOperationException($"Two exports are named '{export.FileName}'.");
                }

                File.WriteAllText(path, export.ToCsv());
                paths.Add(path);
            }

            return paths;
        }
    }

    /// <summary>One line of an export file: its cells.</summary>
    public class ConfigurationExportLine
    {
        public ConfigurationExportLine(IEnumerable<string> values)
        {
            ArgumentNullException.ThrowIfNull(values);
            Values = values.ToList();
        }

        public IReadOnlyList<string> Values { get; }

        public override string ToString() => string.Join(ConfigurationExportHelper.ColumnSeparator, Values.Select(ConfigurationExportHelper.Quote));
    }

    /// <summary>One export file: its name and lines.</summary>
    public class ConfigurationExport
    {
        public ConfigurationExport(IEnumerable<ConfigurationExportLine> lines, string fileName)
        {
            ArgumentNullException.ThrowIfNull(lines);
            Lines = lines.ToList();
            FileName = fileName;
        }

        public IReadOnlyList<ConfigurationExportLine> Lines { get; }

        public string FileName { get; }

        /// <summary>The file's text: one line per export line, cells separated by <see cref="ConfigurationExportHelper.ColumnSeparator"/>.</summary>
        public string ToCsv()
        {
            var builder = new StringBuilder();
            foreach (var line in Lines)
            {
                builder.Append(line).Append("\r\n");
            }

            return builder.ToString();
        }
    }

    /// <summary>The formatting shared by export definitions.</summary>
    public static class ConfigurationExportHelper
    {
        /// <summary>Separates the cells of a written line.</summary>
        public const string ColumnSeparator = ";";

        /// <summary>Separates the objects of a collection inside one cell.</summary>
        public const string ObjectsInCollectionSeparator = "|";

        /// <summary>Separates the properties of one object inside a cell.</summary>
        public const string PropertiesInObjectSeparator = ":";

        /// <summary>Header of the name column.</summary>
        public const string HeaderName = "Name";

        public static string GetId(EntityBase entity) => entity?.Id.ToString() ?? string.Empty;

        /// <summary>The id of a time series of a mixed input.</summary>
        public static string GetModelMixedInputTimeSeriesId(TimeSeriesBase input) => input?.Id.ToString() ?? string.Empty;

        /// <summary>A number in the invariant culture, round-trippable.</summary>
        public static string Format(double value) => value.ToString("R", CultureInfo.InvariantCulture);

        /// <summary>A number in the invariant culture; empty when there is none.</summary>
        public static string Format(double? value) => value.HasValue ? Format(value.Value) : string.Empty;

        internal static string Quote(string value)
        {
            if (value is null)
            {
                return string.Empty;
            }

            return value.IndexOfAny(new[] { ColumnSeparator[0], '"', '\r', '\n' }) >= 0
                ? "\"" + value.Replace("\"", "\"\"") + "\""
                : value;
        }
    }
}

namespace FendaVia.Influx.Configuration.Export.Definitions
{
    /// <summary>
    /// Exports entities of <typeparamref name="T"/> as a header line and one line per entity, with one
    /// column per registered definition, in registration order.
    /// </summary>
    public class DefaultConfigurationEntityExportBehavior<T>
        where T : EntityBase
    {
        private readonly List<(string Header, Func<T, string> GetValue)> columns = new();

        public DefaultConfigurationEntityExportBehavior<T> RegisterExportDefinition(string header, Func<T, string> getValue)
        {
            ArgumentException.ThrowIfNullOrEmpty(header);
            ArgumentNullException.ThrowIfNull(getValue);
            columns.Add((header, getValue));
            return this;
        }

        public List<ConfigurationExportLine> Export(IEnumerable<T> entities)
        {
            ArgumentNullException.ThrowIfNull(entities);

            var lines = new List<ConfigurationExportLine> { new(columns.Select(c => c.Header)) };
            lines.AddRange(entities.Where(e => e is not null)
                                   .Select(e => new ConfigurationExportLine(columns.Select(c => c.GetValue(e) ?? string.Empty))));
            return lines;
        }
    }
}
