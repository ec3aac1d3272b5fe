/*
 * Builds storage tanks from supported CSV files in which each line group is a level/surface table
 * for one tank. The lowest level becomes the invert, and the highest level becomes both roof and
 * ground. The volume is summed over consecutive levels. Each tank takes its location from an
 * upstream node that must already be in import.Nodes, so nodes have to be imported before this
 * runs. Groups without a matching node are reported as skipped. Tanks are added to import.Nodes
 * only after all files are read, so lookups never match tanks from this run.
 */
using FendaVia.Em2s;
using FendaVia.Influx.Hydra.Project;
using FendaVia.Influx.Spatial;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;

namespace FendaVia.Influx.Hydra.Configuration
{
    public class HydraStorageTankCsvReaderMagesV1 : HydraObjectCsvReaderMagesV1
    {
        public HydraStorageTankCsvReaderMagesV1(IList<FileHeaderMagesV1> supportedFileHeaders, IHydraImportReportService reportingService, IHydraNormalizationService normalizationService)
            : base(supportedFileHeaders, reportingService, normalizationService)
        {
        }

        public override void Process(FileInfo[] files, HydraModelImport import, ProjectionSystem projection = null)
        {
            List<HydraStorageTank> tanks = new List<HydraStorageTank>();

            foreach (FileInfo file in files.Where(f => IsFileSupported(f.Name)))
            {
                IList<ModelStorageTankCsvLine> lines = ProcessFile<ModelStorageTankCsvLine>(file);

                foreach (HydraObjectCsvLineGroupMagesV1<ModelStorageTankCsvLine> groupedLines in GroupLines(lines))
                {
                    // The levels query is deferred and runs twice, once for Min and once for Max.
                    var levels = groupedLines.Lines.Select(l => l.Level);
                    var invertElevation = levels.Min();
                    var groundElevation = levels.Max();
                    var refline = groupedLines.Lines.First();

                    // The match ignores case. SingleOrDefault throws when two or more nodes share
                    // the id, and returns null when none does.
                    var node = import.Nodes.SingleOrDefault(n => n.Id.Equals(refline.UpstreamNodeUniqueIdentifier, StringComparison.InvariantCultureIgnoreCase));
                    if (node == null)
                    {
                        // The tank is dropped with a message naming it, and the loop moves on to
                        // the next group.
                        Report(HydraImportReportMetric.SkippedStorageTank, "Cannot find a node that match the upstream node of the equipment " + refline.UniqueIdentifier + ".");
                        continue;
                    }

                    // Roof and ground are both set to the highest level in the table.
                    HydraStorageTank tank = new HydraStorageTank
                    {
                        Id = refline.UniqueIdentifier,
                        UpstreamNode = refline.UpstreamNodeUniqueIdentifier,
                        InvertElevation = invertElevation,
                        RoofElevation = groundElevation,
                        GroundElevation = groundElevation,
                        MaxVolume = ComputeVolumeMax(groupedLines),
                        Location = node.Location,
                    };
                    tank.AddCommonExtendedProperties(refline);

                    tanks.Add(tank);
                }
            }

            Report(HydraImportReportMetric.FoundStorageTank, tanks.Count);

            import.Nodes.AddRange(tanks);
        }

        /// <summary>
        /// Walks consecutive line pairs from the end and adds (upper level minus lower level) times
        /// the upper line's surface. Levels 10, 11, 13 with surfaces 5, 8, 12 give (13-11)*12 +
        /// (11-10)*8 = 32, rounded to Consts.RoundPrecision. A one-line group gives 0. File order
        /// matters, because levels that are not ascending add negative slices.
        /// </summary>
        private double ComputeVolumeMax(HydraObjectCsvLineGroupMagesV1<ModelStorageTankCsvLine> group)
        {
            var maxVolume = 0D;
            // Stops at index 1 because each step pairs line i with line i-1, and the first line's
            // surface is never used.
            for (int i = group.Lines.Count() - 1; i > 0; i--)
            {
                var currentLine = group.Lines.ElementAt(i);
                var previousLine = group.Lines.ElementAt(i - 1);
                maxVolume += ((currentLine.Level - previousLine.Level) * currentLine.Surface);
            }

            return Math.Round(maxVolume, Consts.RoundPrecision);
        }

        private class ModelStorageTankCsvLine : ModelObjectBaseCsvLineMagesV1
        {
            [HydraFieldColumnLabelAttributeMagesV1("NOEUD_AMONT", true)]
            [Required]
            public string UpstreamNode { get; set; }
            /// <summary>
            /// Resolves the raw upstream node name into the identifier compared with node ids
            /// during the location lookup.
            /// </summary>
            public string UpstreamNodeUniqueIdentifier => GetReferencedUniqueIdentifierFromName(UpstreamNode, Consts.GenericNodTypeName);

            [HydraFieldColumnLabelAttributeMagesV1("COTE")]
            [Required]
            public double Level { get; set; }

            [HydraFieldColumnLabelAttributeMagesV1("SURFACE")]
            [Required]
            public double Surface { get; set; }
        }
    }
}
