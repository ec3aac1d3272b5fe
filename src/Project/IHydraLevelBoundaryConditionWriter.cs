namespace FendaVia.Influx.Hydra.Project;

/// <summary>
///     Represent an hydraulic level model boundary conditions writer.
/// </summary>
public interface IHydraLevelBoundaryConditionWriter
{
    /// <summary>
    ///     Write level boundary conditions.
    /// </summary>
    /// <param name="context">the context.</param>
    /// <returns>the <see cref="LevelBoundaryConditionWriteInputResult" />.</returns>
    LevelBoundaryConditionWriteInputResult WriteLevelBoundariesConditions(BoundariesConditionsWriterContext context);
}
