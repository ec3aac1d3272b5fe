using FendaVia.Influx.Hydra.Execution;
using FendaVia.Influx.Hydra.Project.Input.InitialConditions;
using FendaVia.Influx.Model.Hydraulic.Execution;

namespace FendaVia.Influx.Hydra.Project;

/// <summary>
///     Hydra input writer service.
/// </summary>
public interface IHydraInputWriterService
{
    /// <summary>
    ///     Write files from input.
    /// </summary>
    /// <param name="context">The <see cref="HydraInputWriterContext" />.</param>
    void Write(HydraInputWriterContext context);
}
