/*
 * Turns the rows of the supported pump CSV files into pumps, using the common link columns for the
 * identifier and the two end nodes. Rows are grouped by unique identifier and only the first row
 * of each group becomes a pump. Pumps are counted under FoundPump but stored in import.Links with
 * the other links. The projection argument is not used.
 */
namespace FendaVia.Influx.Hydra.Configuration;

using System.Collections.Generic;
using System.IO;
using System.Linq;
using FendaVia.Em2s;
using FendaVia.Influx.Hydra.Project;
using FendaVia.Influx.Spatial;

public class HydraPumpCsvReader : HydraObjectCsvReader
{
    public HydraPumpCsvReader(IList<FileHeader> supportedFileHeaders, IHydraImportReportService reportingService, IHydraNormalizationService normalizationService)
        : base(supportedFileHeaders, reportingService, normalizationService)
    {
    }

    public override void Process(FileInfo[] files, HydraModelImport import, ProjectionSystem? projection = null)
    {
        var pumps = new List<HydraPump>();
        foreach (var file in files.Where(f => this.IsFileSupported(f.Name)))
        {
            var lines = this.ProcessFile<ModelLinkCsvLine>(file);
            var groupedLines = this.GroupLines(lines);

            foreach (var group in groupedLines)
            {
                var line = group.Lines.First(); // There should not be many lines here
                // No type or geometry is set here. Only the identifier, the end nodes and the
                // common extended properties come from the row.
                var pump = new HydraPump
                {
                    Id = line.UniqueIdentifier,
                    UpstreamNodeId = line.UpstreamNodeUniqueIdentifier,
                    DownstreamNodeId = line.DownstreamNodeUniqueIdentifier,
                };
                pump.AddCommonExtendedProperties(line);
                pumps.Add(pump);
            }
        }

        this.Report(HydraImportReportMetric.FoundPump, pumps.Count);
        import.Links.AddRange(pumps);
    }
}
