namespace FendaVia.Influx.Hydra.Project;

/// <summary>
///     Represent an hydraulic model boundary conditions writer.
/// </summary>
public interface IHydraBoundaryConditionWriter
{
    /// <summary>
    ///     Write boundary conditions.
    /// </summary>
    /// <param name="context">the context.</param>
    /// <returns>the hydraulic boundaries conditions.</returns>
    string WriteBoundaryConditions(BoundariesConditionsWriterContext context);
}
