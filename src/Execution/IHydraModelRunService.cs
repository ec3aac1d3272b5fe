using FendaVia.Influx.Model.Hydraulic.Execution;

namespace FendaVia.Influx.Hydra.Execution;

/// <summary>
/// Runs Hydra models; registered with the host's <see cref="IHydraulicModelRunServiceFactory"/> for
/// <see cref="Entities.HydraModel"/>.
/// </summary>
public interface IHydraModelRunService : IHydraulicModelRunService
{
}
