/*
 * Builds valve links attached to a single node from CSV rows. Each group of rows from a supported
 * file yields one HydraValve from its first row, carrying an upstream node only, the geometry, the
 * parsed valve type and the parsed regulation mode. Unlike the link-based readers, its row type
 * declares its own name and node columns instead of inheriting upstream and downstream
 * identifiers. Valves from all files are counted together and appended to the import's links.
 */
using System.ComponentModel.DataAnnotations;
using FendaVia.Em2s;
using FendaVia.Influx.Hydra.Project;
using FendaVia.Influx.Spatial;

namespace FendaVia.Influx.Hydra.Configuration;

public class HydraRgbValveCsvReader : HydraObjectCsvReader
{
    public HydraRgbValveCsvReader(IList<FileHeader> supportedFileHeaders, IHydraImportReportService reportingService, IHydraNormalizationService normalizationService)
        : base(supportedFileHeaders, reportingService, normalizationService)
    {
    }

    public override void Process(FileInfo[] files, HydraModelImport import, ProjectionSystem? projection = null)
    {
        var valves = new List<HydraValve>();
        foreach (var file in files.Where(f => IsFileSupported(f.Name)))
        {
            var lines = ProcessFile<ModelRgbValveCsvLine>(file);
            var groups = GroupLines(lines);
            foreach (var group in groups)
            {
                var line = group.Lines.First();
                // No DownstreamNodeId is assigned here. Height is roof minus invert rounded to
                // Consts.RoundPrecision, e.g. roof 4.8 and invert 4.3 give 0.5.
                var valve = new HydraValve
                {
                    Id = line.UniqueIdentifier,
                    UpstreamNodeId = line.UpstreamNodeUniqueIdentifier,
                    Roof = line.RoofElevation,
                    Invert = line.InvertElevation,
                    Width = line.Width,
                    ValveType = HydraValveTypeParser.Parse(line.Type),
                    Height = Math.Round(line.RoofElevation - line.InvertElevation, Consts.RoundPrecision),
                };
                valve.AddCommonExtendedProperties(line);
                valve.AddValveCommonExtendedProperties();
                valve.AddRegulationMode(HydraRegulationModeParser.Parse(line.RegulationMode));

                valves.Add(valve);
            }
        }

        Report(HydraImportReportMetric.FoundValve, valves.Count);
        import.Links.AddRange(valves);
    }

    #region Nested type: ModelRgbValveCsvLine

    /// <summary>
    /// The node column carries no Required attribute, unlike the name, elevation, regulation and
    /// type columns; the width column here is labelled "Largeur vanne (m)".
    /// </summary>
    private class ModelRgbValveCsvLine : ModelObjectBaseCsvLine
    {
        // Identifiant
        [HydraFieldColumnLabel("Identifiant", true)]
        [Required]
        public override string Name { get; set; }

        // Id noeud
        [HydraFieldColumnLabel("Id noeud", true)]
        public string UpstreamNode { get; set; }

        /// <summary>
        /// Resolves the node name held in UpstreamNode to a unique identifier through the base
        /// class, using the generic node type name, so the valve references that identifier rather
        /// than the raw name.
        /// </summary>
        public string UpstreamNodeUniqueIdentifier => GetReferencedUniqueIdentifierFromName(UpstreamNode, Consts.GenericNodTypeName);

        // Largeur vanne (m)
        [HydraFieldColumnLabel("Largeur vanne (m)", false)]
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
