/*
 * Reads weir rows from the supported CSV files and adds one HydraWeir per group of lines to the
 * import's link list. Each supported file is parsed as ModelLinkCsvLine rows, which are then
 * grouped. The first line of each group supplies the weir's id, its end-node ids and the common
 * extended properties. The number of weirs found is reported once, after all files have been read,
 * and the weirs are then appended to import.Links.
 */
using System.ComponentModel.DataAnnotations;
using FendaVia.Influx.Configuration;
using FendaVia.Influx.Hydra.Project;
using FendaVia.Influx.Spatial;

using FendaVia.Influx.Hydra;
using FendaVia.Influx.Model.Hydraulic;
using FendaVia.Em2s;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
namespace FendaVia.Influx.Hydra.Configuration
{
    public class HydraWeirCsvReader : HydraObjectCsvReader
    {
        public HydraWeirCsvReader(IList<FileHeader> supportedFileHeaders, IHydraImportReportService reportingService, IHydraNormalizationService normalizationService) : base(supportedFileHeaders, reportingService, normalizationService)
        {
        }

        public override void Process(FileInfo[] files, HydraModelImport import, ProjectionSystem projection = null)
        {
            List<HydraWeir> hydraWeirs = new();

            foreach (var currentFile in files.Where(f => IsFileSupported(f.Name)))
            {
                var lines = ProcessFile<ModelLinkCsvLine>(currentFile);

                foreach (var group in GroupLines(lines))
                {
                    // Only the first line of a group is used and the remaining lines are ignored;
                    // First throws if a group is empty.
                    var line = group.Lines.First();

                    var hydraWeir = new HydraWeir
                    {
                        Id = line.UniqueIdentifier,
                        UpstreamNodeId = line.UpstreamNodeUniqueIdentifier,
                        DownstreamNodeId = line.DownstreamNodeUniqueIdentifier
                    };

                    hydraWeir.AddCommonExtendedProperties(line);

                    hydraWeirs.Add(hydraWeir);
                }
            }

            Report(HydraImportReportMetric.FoundWeir, hydraWeirs.Count);

            import.Links.AddRange(hydraWeirs);
        }
    }
}
