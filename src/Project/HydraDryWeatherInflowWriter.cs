/*
 * Renders inflow records as a text block: a marker line, a line with the record count and a day
 * type, then one line per area. Each area line holds the quoted name, the two reference volumes
 * rounded to whole numbers and the two scaling ratios with three decimals, all formatted with
 * Consts.HydraCulture.
 */
using System.Text;
using FendaVia.Em2s;
using FendaVia.Influx.Hydra.Execution;

namespace FendaVia.Influx.Hydra.Project;

/// <summary>
/// text writer for the dry weather inflow.
/// </summary>
public class HydraDryWeatherInflowWriter : IHydraDryWeatherInflowWriter
{
    /// <inheritdoc />
    public string Write(DateTime generationDate, IList<HydraDryWeatherInflow> inflows)
    {
        ValidationHelper.IsNotNull(inflows);
        // The day type is 2 on Saturday or Sunday and 1 on other days. It is judged on
        // generationDate as passed, without any time zone conversion.
        int dayType = generationDate.DayOfWeek == DayOfWeek.Saturday || generationDate.DayOfWeek == DayOfWeek.Sunday 
            ? 2
            : 1;

        var builder = new StringBuilder();
        builder.AppendLine("*SAPP                    ");
        // The count matches the number of area lines that follow. An empty list gives a count of 0
        // and no area lines.
        builder.AppendLine($"   {inflows.Count}    {dayType}                    ");
        foreach (var inflow in inflows)
        {
            builder.AppendLine(
                $"'{inflow.AreaName}'     {inflow.WasteWaterReferenceVolume.ToString("0", Consts.HydraCulture)}     {inflow.InfiltrationWaterReferenceVolume.ToString("0", Consts.HydraCulture)}     {inflow.WasteWaterScalingRatio.ToString("0.000", Consts.HydraCulture)}     {inflow.InfiltrationWaterScalingRatio.ToString("0.000", Consts.HydraCulture)}");
        }

        return builder.ToString();
    }
}
