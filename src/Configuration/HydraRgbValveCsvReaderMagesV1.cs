/*
 * Builds regulated valve links from supported CSV files, one per line group, using the group's
 * first line. Unlike the reader that takes the roof from VOUTE, this one reads a maximum opening.
 * Height equals that opening, and the roof is invert plus opening. Type and regulation mode are
 * parsed from the line text. After all files, the count is reported and the valves are appended to
 * import.Links.
 */
using FendaVia.Em2s;
using FendaVia.Influx.Hydra.Project;
using FendaVia.Influx.Spatial;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;

namespace FendaVia.Influx.Hydra.Configuration
{
    public class HydraRgbValveCsvReaderMagesV1 : HydraObjectCsvReaderMagesV1
    {
        public HydraRgbValveCsvReaderMagesV1(IList<FileHeaderMagesV1> supportedFileHeaders, IHydraImportReportService reportingService, IHydraNormalizationService normalizationService)
            : base(supportedFileHeaders, reportingService, normalizationService)
        {
        }

        public override void Process(FileInfo[] files, HydraModelImport import, ProjectionSystem projection = null)
        {
            List<HydraValve> links = new List<HydraValve>();

            foreach (FileInfo file in files.Where(f => IsFileSupported(f.Name)))
            {
                IList<ModelRgbValveCsvLine> lines = ProcessFile<ModelRgbValveCsvLine>(file);

                foreach (HydraObjectCsvLineGroupMagesV1<ModelRgbValveCsvLine> groupedLines in GroupLines(lines))
                {
                    var refline = groupedLines.Lines.First();

                    // Roof is rebuilt from invert plus opening and then rounded, e.g. invert 10.2
                    // and opening 1.5 give roof 11.7 and height 1.5.
                    HydraValve valve = new HydraValve
                    {
                        Id = refline.UniqueIdentifier,
                        UpstreamNodeId = refline.UpstreamNodeUniqueIdentifier,
                        DownstreamNodeId = refline.DownstreamNodeUniqueIdentifier,
                        Roof = Math.Round((refline.InvertElevation + refline.MaxOpening), Consts.RoundPrecision),
                        Invert = refline.InvertElevation,
                        Height = refline.MaxOpening,
                        Width = refline.Width,
                        ValveType = HydraValveTypeParserMagesV1.Parse(refline.Type),
                    };
                    valve.AddCommonExtendedProperties(refline);
                    valve.AddValveCommonExtendedProperties();
                    valve.AddRegulationMode(HydraRegulationModeParser.Parse(refline.RegulationMode));

                    links.Add(valve);
                }
            }

            Report(HydraImportReportMetric.FoundValve, links.Count);

            import.Links.AddRange(links);
        }

        private class ModelRgbValveCsvLine : ModelRegulatedValveCsvLineMagesV1
        {
            /// <summary>
            /// Carries no [Required] attribute, unlike the roof column in the VOUTE-based reader.
            /// </summary>
            [HydraFieldColumnLabelAttributeMagesV1("OUV_MAXI")]
            public double MaxOpening { get; set; }
        }
    }
}
