/*
 * Turns pump-group CSV rows into pump links. Each supported file's rows are read and gathered by
 * GroupLines. Each group becomes one HydraPump: its identifiers and common properties come from
 * the first row, and its maximum flow is built from all rows. Pumps from all files are collected,
 * counted in the report, and then appended to the import's links in one step.
 */
using System.ComponentModel.DataAnnotations;
using FendaVia.Em2s;
using FendaVia.Influx.Hydra.Project;
using FendaVia.Influx.Spatial;

namespace FendaVia.Influx.Hydra.Configuration;

public class HydraPumpGroupCsvReader : HydraObjectCsvReader
{
    public HydraPumpGroupCsvReader(IList<FileHeader> supportedFileHeaders, IHydraImportReportService reportingService, IHydraNormalizationService normalizationService)
        : base(supportedFileHeaders, reportingService, normalizationService)
    {
    }

    public override void Process(FileInfo[] files, HydraModelImport import, ProjectionSystem? projection = null)
    {
        var pumps = new List<HydraPump>();
        foreach (var file in files.Where(f => IsFileSupported(f.Name)))
        {
            var lines = ProcessFile<ModelPumpGroupCsvLine>(file);
            var groups = GroupLines(lines);
            foreach (var group in groups)
            {
                // Only the first row supplies identifiers and common properties; the remaining
                // rows of the group only feed ComputeMaxFlow.
                var line = group.Lines.First();
                var maxFlow = ComputeMaxFlow(group.Lines);
                var pump = new HydraPump
                {
                    Id = line.UniqueIdentifier,
                    UpstreamNodeId = line.UpstreamNodeUniqueIdentifier,
                    DownstreamNodeId = line.DownstreamNodeUniqueIdentifier,
                };
                pump.AddCommonExtendedProperties(line);
                pump.AddPumpMaxFlow(maxFlow);

                pumps.Add(pump);
            }
        }

        Report(HydraImportReportMetric.FoundPump, pumps.Count);
        import.Links.AddRange(pumps);
    }

    /// <summary>
    /// Compute the max flow.
    /// </summary>
    /// <param name="lines">The line of a group.</param>
    /// <returns>The max flow.</returns>
    private double ComputeMaxFlow(IEnumerable<ModelPumpGroupCsvLine> lines)
    {
        lines.IsNotNull();
        lines.AllItemsAreNotNull();

        // Rows are split by pump index, the highest flow of each pump is kept, and those peaks are
        // added together: rows (1, 0.2), (1, 0.5), (2, 0.3) give 0.5 + 0.3 = 0.8. An empty
        // sequence sums to 0.
        return lines.GroupBy(l => l.PumpIndex)
            .Sum(g => g.Max(l => l.Flow));
    }

    #region Nested type: ModelPumpGroupCsvLine

    /// <summary>
    /// PumpIndex is read as a double, so rows fall into the same pump only when that column is
    /// numerically equal.
    /// </summary>
    private class ModelPumpGroupCsvLine : ModelLinkCsvLine
    {
        // Debit (m3/s)
        [HydraFieldColumnLabel("Debit (m3/s)", false)]
        [Required]
        public double Flow { get; set; }

        // No pompe
        [HydraFieldColumnLabel("No pompe", false)]
        [Required]
        public double PumpIndex { get; set; }
    }

    #endregion
}
