/*
 * Turns the rows of the supported CSV files into conduit links, using only the common link
 * columns, with no section lookup and no projection. Rows are grouped by unique identifier and
 * only the first row of each group is kept. Each link gets the common extended properties and the
 * pipe-without-pressure type before it is added to the import.
 */
namespace FendaVia.Influx.Hydra.Configuration;

using System.Collections.Generic;
using System.IO;
using System.Linq;
using FendaVia.Em2s;
using FendaVia.Influx.Hydra.Project;
using FendaVia.Influx.Model.Hydraulic;
using FendaVia.Influx.Spatial;

public class HydraPipeWithoutPressureCsvReader : HydraObjectCsvReader
{
    public HydraPipeWithoutPressureCsvReader(IList<FileHeader> supportedFileHeaders, IHydraImportReportService reportingService, IHydraNormalizationService normalizationService)
        : base(supportedFileHeaders, reportingService, normalizationService)
    {
    }

    public override void Process(FileInfo[] files, HydraModelImport import, ProjectionSystem? projection = null)
    {
        var links = new List<HydraLink>();
        foreach (var file in files.Where(f => this.IsFileSupported(f.Name)))
        {
            var lines = this.ProcessFile<ModelLinkCsvLine>(file);
            var groupedLines = this.GroupLines(lines);

            foreach (var group in groupedLines)
            {
                var line = group.Lines.First(); // There should not be many lines here
                // Only the identifier and the two end-node identifiers come from the row. Length,
                // inverts and volume keep their defaults.
                var link = new HydraLink
                {
                    Id = line.UniqueIdentifier,
                    UpstreamNodeId = line.UpstreamNodeUniqueIdentifier,
                    DownstreamNodeId = line.DownstreamNodeUniqueIdentifier,
                    Type = LinkType.Conduit,
                };
                link.AddCommonExtendedProperties(line);
                // Records Consts.ExtendedPropertyHydraPipeWithoutPressure as the pipe type, next
                // to the common extended properties.
                link.AddPipeType(Consts.ExtendedPropertyHydraPipeWithoutPressure);
                links.Add(link);
            }
        }

        // The count covers the links from all supported files.
        this.Report(HydraImportReportMetric.FoundLink, links.Count);
        import.Links.AddRange(links);
    }
}
