/*
 * Reads pipe-without-pressure files into HydraLink objects of type Pipe and appends them to the
 * import's links. Rows use the base link row type, so apart from the common properties only the
 * identifier and the two node identifiers come from the file. Rows are grouped by identifier, and
 * the first row of each group is kept.
 */
using System.Linq;
using FendaVia.Em2s;
using FendaVia.Influx.Hydra.Project;
using FendaVia.Influx.Model.Hydraulic;
using FendaVia.Influx.Spatial;

namespace FendaVia.Influx.Hydra.Configuration
{
    public class HydraPipeWithoutPressureCsvReaderMagesV1 : HydraObjectCsvReaderMagesV1
    {
        public HydraPipeWithoutPressureCsvReaderMagesV1(IList<FileHeaderMagesV1> supportedFileHeaders, IHydraImportReportService reportingService, IHydraNormalizationService normalizationService)
            : base(supportedFileHeaders, reportingService, normalizationService)
        {
        }
        
        public override void Process(System.IO.FileInfo[] files, HydraModelImport import,
            ProjectionSystem projection = null)
        {
            var links = new List<HydraLink>();
            foreach (var file in files.Where(f => IsFileSupported(f.Name)))
            {
                var lines = ProcessFile<ModelLinkCsvLineMagesV1>(file);
                var groupedLines = GroupLines(lines);
                foreach (var group in groupedLines)
                {
                    var line = group.Lines.First();
                    var link = new HydraLink()
                    {
                        Id = line.UniqueIdentifier,
                        UpstreamNodeId = line.UpstreamNodeUniqueIdentifier,
                        DownstreamNodeId = line.DownstreamNodeUniqueIdentifier,
                        Type = LinkType.Pipe,
                    };
                    link.AddCommonExtendedProperties(line);
                    // Records the pipe kind through the
                    // Consts.ExtendedPropertyHydraPipeWithoutPressure value, in addition to the
                    // LinkType set above.
                    link.AddPipeType(Consts.ExtendedPropertyHydraPipeWithoutPressure);
                    links.Add(link);
                }
            }
            
            // Counted under the same FoundLink metric that the parametric pipe reader uses.
            Report(HydraImportReportMetric.FoundLink, links.Count);
            import.Links.AddRange(links);
        }
    }
}
