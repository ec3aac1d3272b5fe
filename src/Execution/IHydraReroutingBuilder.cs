using System;
using System.Collections.Generic;
using FendaVia.Influx.Model.Hydraulic;

namespace FendaVia.Influx.Hydra.Execution;

/// <summary>
///     Build hydra rerouting inputs.
/// </summary>
public interface IHydraReroutingBuilder
{
    /// <summary>
    ///     Build rerouting inputs.
    /// </summary>
    /// <param name="hydraulicModel">the hydraulic model.</param>
    /// <param name="startTime">the time of forecast.</param>
    /// <returns>A collection of <see cref="HydraReroutingCondition" />.</returns>
    IEnumerable<HydraReroutingCondition> BuildReroutingInputs(HydraulicModel hydraulicModel, DateTime startTime);
}
