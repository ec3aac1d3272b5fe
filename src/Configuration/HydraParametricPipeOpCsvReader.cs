/*
 * Builds links from the supported parametric pipe CSV files of this second format. The steps are
 * the same as for the section-id format, except that the section is found through the "Nom
 * geometrie" column. Rows are grouped by unique identifier, and the first row of each group is
 * matched to a section in import.Sections with the same id and sub-model. Unmatched links are
 * reported and skipped. Matched ones get roof levels from their inverts plus the section's Invert.
 * The sections must be in the import before Process runs. The projection argument is not used.
 */
namespace FendaVia.Influx.Hydra.Configuration;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FendaVia.Em2s;
using FendaVia.Influx.Hydra.Project;
using FendaVia.Influx.Model.Hydraulic;
using FendaVia.Influx.Spatial;

public class HydraParametricPipeOpCsvReader : HydraObjectCsvReader
{
    public HydraParametricPipeOpCsvReader(IList<FileHeader> supportedFileHeaders, IHydraImportReportService reportingService, IHydraNormalizationService normalizationService)
        : base(supportedFileHeaders, reportingService, normalizationService)
    {
    }

    public override void Process(FileInfo[] files, HydraModelImport import, ProjectionSystem? projection = null)
    {
        var links = new List<HydraLink>();
        foreach (var file in files.Where(f => this.IsFileSupported(f.Name)))
        {
            var lines = this.ProcessFile<ModelPFAndPOLinkCsvLine>(file);
            var groupedLines = this.GroupLines(lines);

            foreach (var group in groupedLines)
            {
                var line = group.Lines.First(); // There should not be many lines here
                // The id and sub-model are compared ignoring case. Several matching sections make
                // SingleOrDefault throw, and the exception leaves Process uncaught.
                var section = import.Sections.SingleOrDefault(s => line.Section.Equals(s.Id, StringComparison.InvariantCultureIgnoreCase)
                    && line.SubModel.Equals(s.SubModel, StringComparison.InvariantCultureIgnoreCase));

                // A link without a section is reported by identifier and is not counted.
                if (section == null)
                {
                    // section is mandatory for this hydraulic element
                    this.Report(HydraImportReportMetric.SkippedLink, "Cannot find a section that match the equipment " + line.UniqueIdentifier + ".");
                    continue;
                }

                // The roofs are the inverts plus section.Invert, rounded to Consts.RoundPrecision.
                // A downstream invert of 9.45 with a section value of 1.20 gives a DownstreamRoof
                // of 10.65.
                var link = new HydraLink
                {
                    Id = line.UniqueIdentifier,
                    UpstreamNodeId = line.UpstreamNodeUniqueIdentifier,
                    DownstreamNodeId = line.DownstreamNodeUniqueIdentifier,
                    Length = line.Length,
                    UpstreamInvert = line.UpstreamInvert,
                    DownstreamInvert = line.DownstreamInvert,
                    UpstreamRoof = Math.Round(line.UpstreamInvert + section.Invert, Consts.RoundPrecision),
                    DownstreamRoof = Math.Round(line.DownstreamInvert + section.Invert, Consts.RoundPrecision),
                    Volume = line.Volume,
                };
                link.AddCommonExtendedProperties(line);
                links.Add(link);
            }
        }

        // The count includes only the links built from a matched section.
        this.Report(HydraImportReportMetric.FoundLink, links.Count);
        import.Links.AddRange(links);
    }

    private class ModelPFAndPOLinkCsvLine : ModelLinkCsvLine
    {
        [HydraFieldColumnLabel("Longueur (m)")]
        public double Length { get; set; }

        [HydraFieldColumnLabel("Zam")]
        public double UpstreamInvert { get; set; }

        [HydraFieldColumnLabel("Zav")]
        public double DownstreamInvert { get; set; }

        /// <summary>
        /// In this format the value matched against the section Id is read from the "Nom geometrie"
        /// column.
        /// </summary>
        [HydraFieldColumnLabel("Nom geometrie", true)]
        public string Section { get; set; } = null!;

        [HydraFieldColumnLabel("V total(m3)")]
        public double Volume { get; set; }
    }
}
