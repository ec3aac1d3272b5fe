namespace FendaVia.Influx.Hydra.Project;

/// <summary>
///     Hydra input writer.
/// </summary>
public interface IHydraConfigInputWriter
{
    /// <summary>
    ///     Write network file.
    /// </summary>
    /// <param name="context">The <see cref="HydraInputWriterContext" />.</param>
    void WriteInputs(HydraInputWriterContext context);
}
