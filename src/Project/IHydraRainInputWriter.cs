namespace FendaVia.Influx.Hydra.Project;

/// <summary>
///     Write a hydra rain file.
/// </summary>
public interface IHydraRainInputWriter
{
    /// <summary>
    ///     Write hydra rain file.
    /// </summary>
    void Write(HydraInputWriterContext context);
}
