/*
 * Builds valve links from supported CSV files, one per line group, taking values from the group's
 * first line. Height is roof minus invert, rounded to Consts.RoundPrecision. No regulation mode is
 * set. After all files, the count is reported and the valves are appended to import.Links. The
 * type code is mapped to a clearing mode by the parser class declared alongside.
 */
using System.ComponentModel.DataAnnotations;
using FendaVia.Em2s;
using ClearingMode = FendaVia.Influx.Hydra.Entities.ClearingMode;
using FendaVia.Influx.Hydra.Project;
using FendaVia.Influx.Spatial;

namespace FendaVia.Influx.Hydra.Configuration;

public class HydraValveCsvReader : HydraObjectCsvReader
{
    public HydraValveCsvReader(IList<FileHeader> supportedFileHeaders, IHydraImportReportService reportingService, IHydraNormalizationService normalizationService)
        : base(supportedFileHeaders, reportingService, normalizationService)
    {
    }

    public override void Process(FileInfo[] files, HydraModelImport import, ProjectionSystem? projection = null)
    {
        var valves = new List<HydraValve>();
        foreach (var file in files.Where(f => IsFileSupported(f.Name)))
        {
            var lines = ProcessFile<ModelValveCsvLine>(file);
            var groups = GroupLines(lines);
            foreach (var group in groups)
            {
                var line = group.Lines.First();

                var type = HydraValveTypeParser.Parse(line.Type);

                // Height follows the same rounding as roof minus invert: roof 12.5 and invert 10.2
                // give 2.3.
                var valve = new HydraValve
                {
                    Id = line.UniqueIdentifier,
                    UpstreamNodeId = line.UpstreamNodeUniqueIdentifier,
                    DownstreamNodeId = line.DownstreamNodeUniqueIdentifier,
                    Roof = line.RoofElevation,
                    Invert = line.InvertElevation,
                    Height = Math.Round(line.RoofElevation - line.InvertElevation, Consts.RoundPrecision),
                    Width = line.Width,
                    ValveType = type,
                };
                valve.AddCommonExtendedProperties(line);
                valve.AddValveCommonExtendedProperties();

                valves.Add(valve);
            }
        }

        Report(HydraImportReportMetric.FoundValve, valves.Count);
        import.Links.AddRange(valves);
    }
}

/// <summary>
/// Maps the textual valve type code to a clearing mode.
/// </summary>
public static class HydraValveTypeParser
{
    /// <summary>
    /// Matches exactly and ordinally, so "1" gives DownwardClearing and "2" gives UpwardClearing.
    /// Any other text, including " 1" or null, throws InvalidOperationException, which stops the
    /// whole import.
    /// </summary>
    public static ClearingMode Parse(string value)
    {
        if (value == "1")
            return ClearingMode.DownwardClearing;
        if (value == "2")
            return ClearingMode.UpwardClearing;
        throw new InvalidOperationException("Unknown valve type " + value);
    }
}
