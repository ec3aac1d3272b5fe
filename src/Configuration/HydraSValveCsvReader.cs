/*
 * Builds valve links attached to a single node from CSV rows that carry no regulation data. Each
 * group of rows from a supported file yields one HydraValve from its first row, with an upstream
 * node, geometry and a parsed valve type. It follows the same steps as the node-attached regulated
 * reader but reads no regulation column, so it adds no regulation mode. Valves from all files are
 * counted together and appended to the import's links.
 */
using System.ComponentModel.DataAnnotations;
using FendaVia.Em2s;
using FendaVia.Influx.Hydra.Project;
using FendaVia.Influx.Spatial;

namespace FendaVia.Influx.Hydra.Configuration;

public class HydraSValveCsvReader : HydraObjectCsvReader
{
    public HydraSValveCsvReader(IList<FileHeader> supportedFileHeaders, IHydraImportReportService reportingService, IHydraNormalizationService normalizationService)
        : base(supportedFileHeaders, reportingService, normalizationService)
    {
    }

    public override void Process(FileInfo[] files, HydraModelImport import, ProjectionSystem? projection = null)
    {
        var valves = new List<HydraValve>();
        foreach (var file in files.Where(f => IsFileSupported(f.Name)))
        {
            var lines = ProcessFile<ModelSValveCsvLine>(file);
            var groups = GroupLines(lines);
            foreach (var group in groups)
            {
                var line = group.Lines.First();

                var type = HydraValveTypeParser.Parse(line.Type);

                // Only the upstream node is set. Height is roof minus invert rounded to
                // Consts.RoundPrecision, e.g. roof 3.0 and invert 2.25 give 0.75.
                var valve = new HydraValve
                {
                    Id = line.UniqueIdentifier,
                    UpstreamNodeId = line.UpstreamNodeUniqueIdentifier,
                    Roof = line.RoofElevation,
                    Invert = line.InvertElevation,
                    Height = Math.Round(line.RoofElevation - line.InvertElevation, Consts.RoundPrecision),
                    Width = line.Width,
                    ValveType = type,
                };
                // Unlike the two regulated valve readers, no AddRegulationMode call follows these.
                valve.AddCommonExtendedProperties(line);
                valve.AddValveCommonExtendedProperties();

                valves.Add(valve);
            }
        }

        Report(HydraImportReportMetric.FoundValve, valves.Count);
        import.Links.AddRange(valves);
    }

    #region Nested type: ModelSValveCsvLine

    private class ModelSValveCsvLine : ModelObjectBaseCsvLine
    {
        // Identifiant
        [HydraFieldColumnLabel("Identifiant", true)]
        [Required]
        public override string Name { get; set; }

        // Id noeud
        [HydraFieldColumnLabel("Id noeud", true)]
        public string UpstreamNode { get; set; }

        /// <summary>
        /// The referenced node name is mapped to a unique identifier with the generic node type
        /// name, so UpstreamNodeId holds that identifier rather than the name read from the file.
        /// </summary>
        public string UpstreamNodeUniqueIdentifier => GetReferencedUniqueIdentifierFromName(UpstreamNode, Consts.GenericNodTypeName);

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

        // Mode d'action
        [HydraFieldColumnLabel("Mode d action", false)]
        [Required]
        public string Type { get; set; }
    }

    #endregion
}
