/*
 * Turns MagesV1 non-regulated valve rows into HydraValve links of the import. Process keeps the
 * supported files, parses each into rows, groups the rows and builds one valve per group. The
 * action mode text goes through HydraValveTypeParserMagesV1, which maps it to a clearing mode. The
 * valves of every file are collected first, then counted in the report and appended to
 * import.Links in one step.
 */
using FendaVia.Em2s;
using ClearingMode = FendaVia.Influx.Hydra.Entities.ClearingMode;
using FendaVia.Influx.Hydra.Project;
using FendaVia.Influx.Spatial;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;

namespace FendaVia.Influx.Hydra.Configuration
{
    public class HydraValveCsvReaderMagesV1 : HydraObjectCsvReaderMagesV1
    {
        public HydraValveCsvReaderMagesV1(IList<FileHeaderMagesV1> supportedFileHeaders, IHydraImportReportService reportingService, IHydraNormalizationService normalizationService)
            : base(supportedFileHeaders, reportingService, normalizationService)
        {
        }

        public override void Process(FileInfo[] files, HydraModelImport import, ProjectionSystem projection = null)
        {
            List<HydraValve> links = new List<HydraValve>();

            foreach (FileInfo file in files.Where(f => IsFileSupported(f.Name)))
            {
                IList<ModelNonRegulatedValveCsvLine> lines = ProcessFile<ModelNonRegulatedValveCsvLine>(file);

                foreach (HydraObjectCsvLineGroupMagesV1<ModelNonRegulatedValveCsvLine> groupedLines in GroupLines(lines))
                {
                    // Only the first row of a group gives the valve its values; the other rows of
                    // the group are not read here.
                    var refline = groupedLines.Lines.First();
                    // A value other than "1" or "2" throws, which ends Process before the AddRange
                    // below, so no valve of this call reaches the import.
                    ClearingMode clearingmode = HydraValveTypeParserMagesV1.Parse(refline.Type);

                    // Height is the roof minus the invert, rounded to Consts.RoundPrecision
                    // digits: roof 12.5 and invert 11.0 give 1.5.
                    HydraValve valve = new HydraValve
                    {
                        Id = refline.UniqueIdentifier,
                        UpstreamNodeId = refline.UpstreamNodeUniqueIdentifier,
                        DownstreamNodeId = refline.DownstreamNodeUniqueIdentifier,
                        Roof = refline.RoofElevation,
                        Invert = refline.InvertElevation,
                        Height = Math.Round(refline.RoofElevation - refline.InvertElevation, Consts.RoundPrecision),
                        Width = refline.Width,
                        ValveType = clearingmode,
                    };
                    valve.AddCommonExtendedProperties(refline);
                    valve.AddValveCommonExtendedProperties();

                    links.Add(valve);
                }
            }

            // The count covers the valves of all supported files of this call, not of one file.
            Report(HydraImportReportMetric.FoundValve, links.Count);

            import.Links.AddRange(links);
        }

        private class ModelNonRegulatedValveCsvLine : ModelValveCsvLineMagesV1
        {
            [HydraFieldColumnLabelAttributeMagesV1("VOUTE")]
            [Required]
            public double RoofElevation { get; set; }
        }
    }

    public static class HydraValveTypeParserMagesV1
    {
        public static ClearingMode Parse(string value)
        {
            // Plain string equality: " 1" or "01" do not match and fall through to the exception.
            if (value == "1")
            {
                return ClearingMode.DownwardClearing;
            }

            if (value == "2")
            {
                return ClearingMode.UpwardClearing;
            }

            throw new InvalidOperationException("Unknown valve type " + value);
        }
    }
}
