using FendaVia.Influx.Hydra.Execution;

namespace FendaVia.Influx.Hydra.Project;

/// <summary>
///     Represent an hydraulic discharge model boundary conditions writer.
/// </summary>
public interface IHydraFlowBoundaryConditionWriter
{
    /// <summary>
    ///     Write a flow boundary conditions.
    /// </summary>
    /// <param name="context">the context.</param>
    /// <returns>the hydraulic boundaries conditions on the first line of inputs.</returns>
    string WriteFlowBoundariesConditions(BoundariesConditionsWriterContext context);
}
