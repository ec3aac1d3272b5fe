namespace FendaVia.Influx.Hydra.Project;

/// <summary>
///     Represent a storage tank init input writer.
/// </summary>
public interface IHydraStorageTankInitInputWriter
{
    /// <summary>
    ///     Write input.
    /// </summary>
    /// <param name="context"><see cref="HydraInputWriterContext" />.</param>
    void WriteInputs(HydraInputWriterContext context);
}
