/*
 * Builds regulated valve links from supported CSV files, one valve per line group, with every
 * value taken from the group's first line. The roof comes straight from the VOUTE column. Height
 * is derived as roof minus invert, rounded to Consts.RoundPrecision. Valve type and regulation
 * mode are parsed from the line's text. Once all files are read, the count is reported and the
 * valves are appended to import.Links.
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
    public class HydraRGValveCsvReaderMagesV1 : HydraObjectCsvReaderMagesV1
    {
        public HydraRGValveCsvReaderMagesV1(IList<FileHeaderMagesV1> supportedFileHeaders, IHydraImportReportService reportingService, IHydraNormalizationService normalizationService)
            : base(supportedFileHeaders, reportingService, normalizationService)
        {
        }

        public override void Process(FileInfo[] files, HydraModelImport import, ProjectionSystem projection = null)
        {
            List<HydraValve> links = new List<HydraValve>();

            foreach (FileInfo file in files.Where(f => IsFileSupported(f.Name)))
            {
                IList<ModelRgValveCsvLine> lines = ProcessFile<ModelRgValveCsvLine>(file);

                foreach (HydraObjectCsvLineGroupMagesV1<ModelRgValveCsvLine> groupedLines in GroupLines(lines))
                {
                    var refline = groupedLines.Lines.First();
                    // The type is parsed before the valve is built, so a value the parser rejects
                    // stops the import before anything is added for this group.
                    var valveType = HydraValveTypeParserMagesV1.Parse(refline.Type);

                    // Height is roof minus invert, rounded so that floating residue disappears:
                    // roof 12.5 and invert 10.2 give 2.3 rather than 2.3000000000000007.
                    HydraValve valve = new HydraValve
                    {
                        Id = refline.UniqueIdentifier,
                        UpstreamNodeId = refline.UpstreamNodeUniqueIdentifier,
                        DownstreamNodeId = refline.DownstreamNodeUniqueIdentifier,
                        Roof = refline.RoofElevation,
                        Invert = refline.InvertElevation,
                        Height = Math.Round(refline.RoofElevation - refline.InvertElevation, Consts.RoundPrecision),
                        Width = refline.Width,
                        ValveType = valveType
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

        private class ModelRgValveCsvLine : ModelRegulatedValveCsvLineMagesV1
        {
            /// <summary>
            /// The roof is read directly and must be present; the height is then derived from it
            /// rather than read.
            /// </summary>
            [HydraFieldColumnLabelAttributeMagesV1("VOUTE")]
            [Required]
            public double RoofElevation { get; set; }
        }
    }
}
