/*
 * Builds HydraLink objects for pipes described by a section reference and invert levels, and
 * appends them to the import's links. Each supported file is parsed and grouped by identifier. The
 * first row of each group is then matched to an already imported section by section id and
 * sub-model. Roof levels are derived by adding the section's Invert to the pipe's invert levels.
 * Because this reads import.Sections, section data has to be in the import before this reader
 * runs.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using FendaVia.Em2s;
using FendaVia.Influx.Hydra.Project;
using FendaVia.Influx.Model.Hydraulic;
using FendaVia.Influx.Spatial;

namespace FendaVia.Influx.Hydra.Configuration
{
    public class HydraParametricPipeCsvReaderMagesV1 : HydraObjectCsvReaderMagesV1
    {
        public HydraParametricPipeCsvReaderMagesV1(IList<FileHeaderMagesV1> supportedFileHeaders, IHydraImportReportService reportingService, IHydraNormalizationService normalizationService)
            : base(supportedFileHeaders, reportingService, normalizationService)
        {
        }

        public override void Process(System.IO.FileInfo[] files, HydraModelImport import,
            ProjectionSystem projection = null)
        {
            var links = new List<HydraLink>();

            foreach (var file in files.Where(f => IsFileSupported(f.Name)))
            {
                var linesForFile = ProcessFile<ModelPFAndPOLinkCsvLine>(file);
                var linesForFileByGroup = GroupLines(linesForFile);
                
                foreach (var linesGroup in linesForFileByGroup)
                {
                    var line = linesGroup.Lines.First();

                    // Both ids are compared ignoring case. A row with no matching section is
                    // reported and skipped, while two matching sections make SingleOrDefault throw
                    // out of this method.
                    var section = import.Sections.SingleOrDefault(s =>
                        line.Section.Equals(s.Id, StringComparison.InvariantCultureIgnoreCase) && line.SubModel.Equals(s.SubModel, StringComparison.InvariantCultureIgnoreCase));

                    if (section == null)
                    {
                        Report(HydraImportReportMetric.SkippedLink,
                            "Cannot find a section that match the equipment " + line.UniqueIdentifier + ".");
                        continue;
                    }

                    // Each roof level is the invert plus section.Invert, rounded to
                    // Consts.RoundPrecision decimal places; an upstream invert of 12.35 with a
                    // section Invert of 0.8 gives an upstream roof of 13.15.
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
                    };

                    link.AddCommonExtendedProperties(line);
                    links.Add(link);
                }
            }

            // The count includes only links that found a section; skipped rows have already been
            // reported one by one.
            Report(HydraImportReportMetric.FoundLink, links.Count);
            import.Links.AddRange(links);
        }

        /// <summary>
        /// None of these columns is marked Required, so when one is missing from the header its
        /// value stays at 0, or at null for Section.
        /// </summary>
        private class ModelPFAndPOLinkCsvLine : ModelLinkCsvLineMagesV1
        {
            [HydraFieldColumnLabelAttributeMagesV1("LONGUEUR", false)]
            public double Length { get; set; }

            [HydraFieldColumnLabelAttributeMagesV1("RADIER_AMONT", false)]
            public double UpstreamInvert { get; set; }

            [HydraFieldColumnLabelAttributeMagesV1("RADIER_AVAL", false)]
            public double DownstreamInvert { get; set; }

            [HydraFieldColumnLabelAttributeMagesV1("DIAMETRE", false)]
            public double Diameter { get; set; }

            [HydraFieldColumnLabelAttributeMagesV1("SECTION", true)]
            public string Section { get; set; }
        }
    }
}
