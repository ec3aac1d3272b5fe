/*
 * Builds one weir link for each group of lines in the DE weir files, taking the identifier, both
 * node references and the common properties from the group's first line and attaching the
 * regulation mode parsed from NUM_MODE_REGUL. Weirs from all matching files are counted once in
 * the FoundWeir metric and then appended to the import's links.
 */
namespace FendaVia.Influx.Hydra.Configuration
{
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.IO;
    using System.Linq;
    using FendaVia.Em2s;
    using FendaVia.Influx.Hydra.Project;
    using FendaVia.Influx.Spatial;

    public class HydraDEWeirCsvReaderMagesV1 : HydraObjectCsvReaderMagesV1
    {
        public HydraDEWeirCsvReaderMagesV1(IList<FileHeaderMagesV1> supportedFileHeaders, IHydraImportReportService reportingService, IHydraNormalizationService normalizationService)
            : base(supportedFileHeaders, reportingService, normalizationService)
        {
        }

        public override void Process(
            FileInfo[] files, HydraModelImport import, ProjectionSystem projection = null)
        {
            var importedWeirs = new List<HydraWeir>();

            foreach (var file in files.Where(f => this.IsFileSupported(f.Name)))
            {
                var lines = this.ProcessFile<ModelDeWeirCsvLine>(file);
                var lineGroups = this.GroupLines(lines);

                foreach (var lineGroup in lineGroups)
                {
                    // Only the first line of a group is read; further lines in the same group add
                    // nothing to the weir.
                    ModelDeWeirCsvLine line = lineGroup.Lines.First();

                    var link = new HydraWeir
                    {
                        Id = line.UniqueIdentifier,
                        UpstreamNodeId = line.UpstreamNodeUniqueIdentifier,
                        DownstreamNodeId = line.DownstreamNodeUniqueIdentifier,
                    };

                    link.AddCommonExtendedProperties(line);
                    link.AddRegulationMode(HydraRegulationModeParser.Parse(line.RegulationMode));

                    importedWeirs.Add(link);
                }
            }

            // The metric is reported even when no file matched, with a count of zero.
            this.Report(HydraImportReportMetric.FoundWeir, importedWeirs.Count);
            import.Links.AddRange(importedWeirs);
        }

        private class ModelDeWeirCsvLine : ModelLinkCsvLineMagesV1
        {
            [HydraFieldColumnLabelAttributeMagesV1("NUM_MODE_REGUL")]
            [Required]
            public string RegulationMode { get; set; }
        }
    }
}
