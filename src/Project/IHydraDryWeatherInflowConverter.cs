using System;
using System.Collections.Generic;
using FendaVia.Influx.Hydra.Execution;
using FendaVia.Influx.Model.Hydraulic;

namespace FendaVia.Influx.Hydra.Project;

/// <summary>
/// Convert dry weather inflow configurations to hydra dry weather inflows
/// </summary>
public interface IHydraDryWeatherInflowConverter
{
    /// <summary>
    /// Convert dry weather inflow configurations.
    /// </summary>
    /// <param name="startRunTime">Start time of the run</param>
    /// <param name="configs">Dry weather inflow configurations</param>
    /// <returns>Hydra dry weather inflows</returns>
    IList<HydraDryWeatherInflow> Convert(DateTime startRunTime, IEnumerable<DryWeatherInflowElementConfiguration> configs);
}
