namespace FendaVia.Influx.Hydra.Project;

/// <summary>
///     Flow boundary condition input writer for mages v1 models.
/// </summary>
public interface IHydraFlowBoundaryConditionInputWriterMagesV1
{
    /// <summary>
    ///     Write boundary conditions (flow).
    /// </summary>
    /// <param name="context">context.</param>
    void WriteFlowBoundariesConditionsInput(HydraInputWriterContext context);
}
