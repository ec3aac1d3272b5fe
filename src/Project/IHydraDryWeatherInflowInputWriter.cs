namespace FendaVia.Influx.Hydra.Project;

/// <summary>
/// Streaming input writer for dry weather inflow
/// </summary>
public interface IHydraDryWeatherInflowInputWriter
{
    /// <summary>
    /// Write boundary condition input.
    /// </summary>
    /// <param name="context">Writing context for and input</param>
    void WriteInputs(HydraInputWriterContext context);
}
