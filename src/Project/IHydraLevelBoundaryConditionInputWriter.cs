using FendaVia.Influx.Hydra.Execution;

namespace FendaVia.Influx.Hydra.Project;

/// <summary>
///     Level boundary condition input writer.
/// </summary>
public interface IHydraLevelBoundaryConditionInputWriter
{
    /// <summary>
    ///     Write boundary conditions (levle).
    /// </summary>
    /// <param name="context">contexte.</param>
    void WriteLevelBoundariesConditionsInput(HydraInputWriterContext context);
}
