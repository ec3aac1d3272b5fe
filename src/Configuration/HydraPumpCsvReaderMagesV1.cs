/*
 * Reads pump files into HydraPump objects, keeping the first row for each identifier within a
 * file, and appends them to the import's link collection. Pumps are reported under their own
 * FoundPump metric even though they are stored with the links. Like the other link readers, this
 * reader ignores the projection argument and skips any file not listed in the configured headers.
 */
using System.Linq;
using FendaVia.Em2s;
using FendaVia.Influx.Hydra.Project;
using FendaVia.Influx.Spatial;

namespace FendaVia.Influx.Hydra.Configuration
{
    public class HydraPumpCsvReaderMagesV1 : HydraObjectCsvReaderMagesV1
    {
        public HydraPumpCsvReaderMagesV1(IList<FileHeaderMagesV1> supportedFileHeaders, IHydraImportReportService reportingService, IHydraNormalizationService normalizationService) : base(supportedFileHeaders, reportingService, normalizationService)
        {
        }

        public override void Process(System.IO.FileInfo[] files, HydraModelImport import,
            ProjectionSystem projection = null)
        {
            List<HydraLink> pumps = new List<HydraLink>();
            foreach (System.IO.FileInfo file in files.Where(f => IsFileSupported(f.Name)))
            {
                IList<ModelLinkCsvLineMagesV1>
                    lines = ProcessFile<ModelLinkCsvLineMagesV1>(file);
                IList<HydraObjectCsvLineGroupMagesV1<ModelLinkCsvLineMagesV1>>
                    groupedLines = GroupLines(lines);
                foreach (HydraObjectCsvLineGroupMagesV1<ModelLinkCsvLineMagesV1> group in groupedLines)
                {
                    // Later rows that repeat an identifier in the same file are dropped, so only
                    // the first row's node identifiers are used.
                    ModelLinkCsvLineMagesV1 line = group.Lines.First();
                    HydraPump pump = new HydraPump
                    {
                        Id = line.UniqueIdentifier,
                        UpstreamNodeId = line.UpstreamNodeUniqueIdentifier,
                        DownstreamNodeId = line.DownstreamNodeUniqueIdentifier
                    };
                    pump.AddCommonExtendedProperties(line);
                    pumps.Add(pump);
                }
            }

            Report(HydraImportReportMetric.FoundPump, pumps.Count);
            
            // Pumps are stored in the same collection as links.
            import.Links.AddRange(pumps);
        }
    }
}
