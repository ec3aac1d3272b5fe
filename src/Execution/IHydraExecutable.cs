using FendaVia.ComputeManager.Batch.Client;

namespace FendaVia.Influx.Hydra.Execution;

/// <summary>
/// Use to execute hydra simulation.
/// </summary>
public interface IHydraExecutable
{
    /// <summary>
    /// Execute task.
    /// </summary>
    /// <returns>log of the execution .</returns>
    string Execute(HydraExecutableContext context);
}
