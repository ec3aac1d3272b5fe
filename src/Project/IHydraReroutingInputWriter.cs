namespace FendaVia.Influx.Hydra.Project;

/// <summary>
///     Rerouting input writer.
/// </summary>
public interface IHydraReroutingInputWriter
{
    /// <summary>
    ///     Write rerouting inputs.
    /// </summary>
    /// <param name="context">The <see cref="HydraInputWriterContext" />.</param>
    void WriteInputs(HydraInputWriterContext context);
}
