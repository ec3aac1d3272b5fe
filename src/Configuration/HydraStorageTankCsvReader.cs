/*
 * Converts storage tank CSV rows into tank nodes. Each group of rows from a supported file
 * describes one tank as a table of levels and surfaces, from which the invert, roof and ground
 * elevations and the maximum volume are derived. Each tank takes its location from an upstream
 * node already present in import.Nodes, so nodes must be imported before this reader runs; tanks
 * whose node is missing are reported and skipped. Kept tanks are counted and appended to the
 * import's nodes, not its links.
 */
using System.ComponentModel.DataAnnotations;
using FendaVia.Em2s;
using FendaVia.Influx.Hydra.Project;
using FendaVia.Influx.Spatial;

namespace FendaVia.Influx.Hydra.Configuration;

/// <summary>
/// Read input in Hydra CSV field book.
/// </summary>
public class HydraStorageTankCsvReader : HydraObjectCsvReader
{
    /// <summary>
    /// Initializes a new instance of the <see cref="HydraStorageTankCsvReader"/> class.
    /// </summary>
    /// <param name="supportedFileHeaders">supportedFileHeaders.</param>
    /// <param name="reportingService">The service used to report import.</param>
    /// <param name="normalizationService">The service.</param>
    public HydraStorageTankCsvReader(IList<FileHeader> supportedFileHeaders, IHydraImportReportService reportingService, IHydraNormalizationService normalizationService) 
        : base(supportedFileHeaders, reportingService, normalizationService)
    {
    }

    public override void Process(FileInfo[] files, HydraModelImport import, ProjectionSystem? projection = null)
    {
        var storageTanks = new List<HydraStorageTank>();
        foreach (var file in files.Where(f => IsFileSupported(f.Name)))
        {
            var lines = ProcessFile<ModelStorageTankCsvLine>(file);
            var groups = GroupLines(lines);
            foreach (var group in groups)
            {
                // Invert is the lowest level in the group, and both roof and ground are set to the
                // highest, e.g. levels 10, 11 and 13 give invert 10 and roof 13.
                var levels = group.Lines.Select(l => l.Level);
                var minElevation = levels.Min();
                var maxElevation = levels.Max();
                var line = group.Lines.First();
                // Matching ignores case; SingleOrDefault throws if two nodes share the identifier.
                var upstreamNode = import.Nodes.SingleOrDefault(n =>
                    n.Id.Equals(line.UpstreamNodeUniqueIdentifier, StringComparison.InvariantCultureIgnoreCase));
                if (upstreamNode is null)
                {
                    Report(
                        HydraImportReportMetric.SkippedStorageTank,
                        "Cannot find a node that match the upstream node of the equipment " +
                            line.UniqueIdentifier + ".");
                    continue;
                }

                var storageTank = new HydraStorageTank
                {
                    Id = line.UniqueIdentifier,
                    UpstreamNode = line.UpstreamNodeUniqueIdentifier,
                    InvertElevation = minElevation,
                    RoofElevation = maxElevation,
                    GroundElevation = maxElevation,
                    MaxVolume = ComputeVolumeMax(group),
                    Location = upstreamNode.Location
                };
                storageTank.AddCommonExtendedProperties(line);

                storageTanks.Add(storageTank);
            }
        }

        Report(HydraImportReportMetric.FoundStorageTank, storageTanks.Count);
        import.Nodes.AddRange(storageTanks);
    }

    /// <summary>
    /// Sums layer volumes from the top down, adding each row's surface times its rise above the
    /// previous row. Levels 10, 11, 13 with surfaces 50, 60, 80 give (13 − 11) × 80 + (11 − 10) ×
    /// 60 = 220. The first row's surface never counts, and a single-row group gives 0. Rows are
    /// taken in group order, so they must rise in level for the volume to be positive.
    /// </summary>
    private double ComputeVolumeMax(HydraObjectCsvLineGroup<ModelStorageTankCsvLine> group)
    {
        var volumeMax = 0d;
        for (var i = group.Lines.Count() - 1; i > 0; i--)
        {
            var currentLine = group.Lines.ElementAt(i);
            var previousLine = group.Lines.ElementAt(i - 1);
            volumeMax += (currentLine.Level - previousLine.Level) * currentLine.Surface;
        }

        return Math.Round(volumeMax, Consts.RoundPrecision);
    }

    #region Nested type: ModelStorageTankCsvLine

    private class ModelStorageTankCsvLine : ModelObjectBaseCsvLine
    {
        // Identifiant
        [HydraFieldColumnLabel("Identifiant", true)]
        [Required]
        public override string Name { get; set; }

        // Id noeud
        [HydraFieldColumnLabel("Id noeud", true)]
        [Required]
        public string UpstreamNode { get; set; }

        public string UpstreamNodeUniqueIdentifier => GetReferencedUniqueIdentifierFromName(UpstreamNode, Consts.GenericNodTypeName);

        // Cote d'eau (m)
        [HydraFieldColumnLabel("Cote d eau (m)", false)]
        [Required]
        public double Level { get; set; }

        // Surface (m2)
        [HydraFieldColumnLabel("Surface (m2)", false)]
        [Required]
        public double Surface { get; set; }
    }

    #endregion
}
