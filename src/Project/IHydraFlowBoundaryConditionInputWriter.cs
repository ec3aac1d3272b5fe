using FendaVia.Influx.Hydra.Execution;

namespace FendaVia.Influx.Hydra.Project;

/// <summary>
///     Flow boundary condition input writer.
/// </summary>
public interface IHydraFlowBoundaryConditionInputWriter
{
    /// <summary>
    ///     Write boundary conditions (flow).
    /// </summary>
    /// <param name="context">contexte.</param>
    void WriteFlowBoundariesConditionsInput(HydraInputWriterContext context);
}
