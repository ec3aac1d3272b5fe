using FendaVia.Influx.Model.Hydraulic.Execution;

namespace FendaVia.Influx.Hydra.Project;

/// <summary>
///     Represent a service that read hydraulic model results in the output directory after the hydrared execution.
/// </summary>
public interface IHydraResultReaderService
{
    /// <summary>
    ///     Read an output directory of a hydraulic model run.
    /// </summary>
    /// <param name="outputFolder">Output folder of a run.</param>
    /// <param name="query">the read query.</param>
    /// <param name="useShortFormat">Allow short format use.</param>
    /// <returns>The read results.</returns>
    HydraRunElementResults Read(string outputFolder, HydraulicReadResultQuery query, bool useShortFormat);
}
