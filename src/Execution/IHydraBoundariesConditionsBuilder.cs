using System.Collections.Generic;
using FendaVia.Influx.Hydra.Entities;
using FendaVia.Influx.Model.Hydraulic.Execution;

namespace FendaVia.Influx.Hydra.Execution;

/// <summary>
///     Builder for hydraulic boundaries conditions.
/// </summary>
public interface IHydraBoundariesConditionsBuilder
{
    /// <summary>
    ///     Build specific boundaries conditions to hydra.
    /// </summary>
    /// <param name="startInfo">Startr info.</param>
    /// <param name="runConfiguration">Run configuration.</param>
    IEnumerable<HydraulicModelElementBoundariesInput> BuildSpecificBoundariesConditions(
        HydraModelRunStartInfo startInfo, HydraRunConfiguration runConfiguration);
}
