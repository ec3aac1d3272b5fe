namespace FendaVia.Influx.Hydra.Project;

/// <summary>
///     Boundary condition input writer.
/// </summary>
public interface IHydraBoundaryConditionInputWriter
{
    /// <summary>
    ///     Write boundary conditions.
    /// </summary>
    /// <param name="context">context.</param>
    void WriteBoundaryConditionsInput(HydraInputWriterContext context);
}
