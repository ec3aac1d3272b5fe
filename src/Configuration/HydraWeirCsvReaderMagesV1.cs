/*
 * Builds one weir link per line group from supported CSV files. It reads only the base link
 * columns: the first line gives the id, the end nodes and the common extended properties. After
 * all files, the count is reported and the weirs are appended to import.Links.
 */
using FendaVia.Em2s;
using FendaVia.Influx.Hydra.Project;
using FendaVia.Influx.Model.Hydraulic;
using FendaVia.Influx.Spatial;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace FendaVia.Influx.Hydra.Configuration
{
    public class HydraWeirCsvReaderMagesV1 : HydraObjectCsvReaderMagesV1
    {
        public HydraWeirCsvReaderMagesV1(IList<FileHeaderMagesV1> supportedFileHeaders, IHydraImportReportService reportingService, IHydraNormalizationService normalizationService)
            : base(supportedFileHeaders, reportingService, normalizationService)
        {
        }

        public override void Process(FileInfo[] files, HydraModelImport import, ProjectionSystem projection = null)
        {
            List<HydraWeir> links = new List<HydraWeir>();

            foreach (FileInfo file in files.Where(f => IsFileSupported(f.Name)))
            {
                // The base link line type is used directly, since a weir needs no columns beyond
                // the end nodes.
                IList<ModelLinkCsvLineMagesV1> lines = ProcessFile<ModelLinkCsvLineMagesV1>(file);

                foreach (HydraObjectCsvLineGroupMagesV1<ModelLinkCsvLineMagesV1> groupedLines in GroupLines(lines))
                {
                    var refline = groupedLines.Lines.First();

                    HydraWeir weir = new HydraWeir
                    {
                        Id = refline.UniqueIdentifier,
                        UpstreamNodeId = refline.UpstreamNodeUniqueIdentifier,
                        DownstreamNodeId = refline.DownstreamNodeUniqueIdentifier,
                    };
                    weir.AddCommonExtendedProperties(refline);

                    links.Add(weir);
                }
            }

            Report(HydraImportReportMetric.FoundWeir, links.Count);

            import.Links.AddRange(links);
        }
    }
}
