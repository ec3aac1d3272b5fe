using FendaVia.Influx.Hydra.Entities;
using FendaVia.Influx.Hydra.Execution;

namespace FendaVia.Influx.Hydra;

/// <summary>
///     Write hydra configuration.
/// </summary>
public interface IHydraConfigWriter
{
    /// <summary>
    ///     Write configuration.
    /// </summary>
    string Write(HydraModelRunStartInfo startInfo, HydraRunConfiguration runConfiguration,
                 HydraModelExecution hotstart, bool hasVariableLevelBoundariesConditions, bool magesV1Model);
}
