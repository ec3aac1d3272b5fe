/*
 * Turns supported pump-group CSV files into pump links, one pump per line group returned by
 * GroupLines. The first line of a group supplies the id, end nodes and common extended properties,
 * and every line in the group feeds the maximum flow. Pumps from all files are collected in one
 * list. The count is reported once, and then the whole list is appended to import.Links.
 */
using FendaVia.Em2s;
using FendaVia.Influx.Hydra.Project;
using FendaVia.Influx.Model.Hydraulic;
using FendaVia.Influx.Spatial;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;

namespace FendaVia.Influx.Hydra.Configuration
{
    public class HydraPumpGroupCsvReaderMagesV1 : HydraObjectCsvReaderMagesV1
    {
        public HydraPumpGroupCsvReaderMagesV1(IList<FileHeaderMagesV1> supportedFileHeaders, IHydraImportReportService reportingService, IHydraNormalizationService normalizationService)
            : base(supportedFileHeaders, reportingService, normalizationService)
        {
        }

        public override void Process(FileInfo[] files, HydraModelImport import, ProjectionSystem projection = null)
        {
            List<HydraPump> links = new List<HydraPump>();

            foreach (FileInfo file in files.Where(f => IsFileSupported(f.Name)))
            {
                // HANDLE DUPLICATE PUMPS ON A PDP.
                IList<ModelPumpGroupCsvLine> lines = ProcessFile<ModelPumpGroupCsvLine>(file);

                foreach (HydraObjectCsvLineGroupMagesV1<ModelPumpGroupCsvLine> groupedLines in GroupLines(lines))
                {
                    // Only the first line supplies identity and end nodes; the other lines in the
                    // group matter only to the flow total.
                    var refline = groupedLines.Lines.First();
                    var maxflow = this.ComputeMaxFlow(groupedLines.Lines);

                    HydraPump pump = new HydraPump
                    {
                        Id = refline.UniqueIdentifier,
                        UpstreamNodeId = refline.UpstreamNodeUniqueIdentifier,
                        DownstreamNodeId = refline.DownstreamNodeUniqueIdentifier,
                    };
                    pump.AddCommonExtendedProperties(refline);
                    pump.AddPumpMaxFlow(maxflow);

                    links.Add(pump);
                }
            }

            // Reported once after every file has been read, so the metric counts pumps from all
            // files together.
            Report(HydraImportReportMetric.FoundPump, links.Count);

            import.Links.AddRange(links);
        }

        private double ComputeMaxFlow(IEnumerable<ModelPumpGroupCsvLine> lines)
        {
            lines.IsNotNull();
            lines.AllItemsAreNotNull();

            // Takes the highest flow for each pump index and adds those maxima, e.g. (index 1,
            // flow 2), (1, 5), (2, 3) gives 5 + 3 = 8; an empty sequence sums to 0.
            return lines.GroupBy(l => l.PumpIndex).Sum(g => g.Max(l => l.Flow));
        }

        private class ModelPumpGroupCsvLine : ModelLinkCsvLineMagesV1
        {
            [HydraFieldColumnLabelAttributeMagesV1("DEBIT")]
            [Required]
            public double Flow { get; set; }

            [HydraFieldColumnLabelAttributeMagesV1("INDEX_PMP")]
            [Required]
            public double PumpIndex { get; set; }
        }
    }
}
