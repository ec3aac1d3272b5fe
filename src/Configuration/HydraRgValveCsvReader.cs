/*
 * Builds regulated valve links from CSV rows. Each group of rows from a supported file yields one
 * HydraValve taken from its first row, carrying both upstream and downstream node identifiers, the
 * geometry, the parsed valve type and the parsed regulation mode. All valves are counted in the
 * report and appended to the import's links after every file is read.
 */
using System.ComponentModel.DataAnnotations;
using FendaVia.Em2s;
using FendaVia.Influx.Hydra.Project;
using FendaVia.Influx.Spatial;

namespace FendaVia.Influx.Hydra.Configuration;

public class HydraRgValveCsvReader : HydraObjectCsvReader
{
    public HydraRgValveCsvReader(IList<FileHeader> supportedFileHeaders, IHydraImportReportService reportingService, IHydraNormalizationService normalizationService)
        : base(supportedFileHeaders, reportingService, normalizationService)
    {
    }

    public override void Process(FileInfo[] files, HydraModelImport import, ProjectionSystem? projection = null)
    {
        var valves = new List<HydraValve>();
        foreach (var file in files.Where(f => IsFileSupported(f.Name)))
        {
            var lines = ProcessFile<ModelRgValveCsvLine>(file);
            var groups = GroupLines(lines);
            foreach (var group in groups)
            {
                // Later rows of a group are not read; only this row shapes the valve.
                var line = group.Lines.First();

                var type = HydraValveTypeParser.Parse(line.Type);

                // Height is roof minus invert, rounded to Consts.RoundPrecision: roof 12.5 and
                // invert 11.2 give 1.3.
                var valve = new HydraValve
                {
                    Id = line.UniqueIdentifier,
                    UpstreamNodeId = line.UpstreamNodeUniqueIdentifier,
                    DownstreamNodeId = line.DownstreamNodeUniqueIdentifier,
                    Roof = line.RoofElevation,
                    Invert = line.InvertElevation,
                    Height = Math.Round(line.RoofElevation - line.InvertElevation, Consts.RoundPrecision),
                    Width = line.Width,
                    ValveType = type,
                };
                valve.AddCommonExtendedProperties(line);
                valve.AddValveCommonExtendedProperties();
                valve.AddRegulationMode(HydraRegulationModeParser.Parse(line.RegulationMode));

                valves.Add(valve);
            }
        }

        // The count covers valves from every supported file together, not per file.
        Report(HydraImportReportMetric.FoundValve, valves.Count);
        import.Links.AddRange(valves);
    }

    #region Nested type: CsvLine

    /// <summary>
    /// Width is the only geometry column without Required. The column labelled "Mode d action"
    /// feeds Type, which becomes the valve type, while "Type regulation" feeds RegulationMode.
    /// </summary>
    private class ModelRgValveCsvLine : ModelLinkCsvLine
    {
        // Largeur
        [HydraFieldColumnLabel("Largeur", false)]
        public double Width { get; set; }

        // Z radier
        [HydraFieldColumnLabel("Z radier", false)]
        [Required]
        public double InvertElevation { get; set; }

        // Z voute
        [HydraFieldColumnLabel("Z voute", false)]
        [Required]
        public double RoofElevation { get; set; }

        // Type regulation
        [HydraFieldColumnLabel("Type regulation", false)]
        [Required]
        public string RegulationMode { get; set; }

        // Mode d'action
        [HydraFieldColumnLabel("Mode d action", false)]
        [Required]
        public string Type { get; set; }
    }

    #endregion
}
