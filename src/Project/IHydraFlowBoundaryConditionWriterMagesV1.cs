namespace FendaVia.Influx.Hydra.Project;

/// <summary>
///     Represent an hydraulic discharge model boundary conditions writer for mages v1 models.
/// </summary>
public interface IHydraFlowBoundaryConditionWriterMagesV1
{
    /// <summary>
    ///     Write a flow boundary conditions.
    /// </summary>
    /// <param name="context">the context.</param>
    /// <returns>the hydraulic boundaries conditions.</returns>
    string WriteFlowBoundariesConditions(BoundariesConditionsWriterContext context);
}
