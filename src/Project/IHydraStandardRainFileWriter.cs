using System.Collections.Generic;
using FendaVia.Influx.Hydra.Execution;

namespace FendaVia.Influx.Hydra.Project;

/// <summary>
///     Write a hydra standard rain file in folder named with submodel.
/// </summary>
public interface IHydraStandardRainFileWriter
{
    /// <summary>
    ///     Write hydra standard rain file.
    /// </summary>
    /// <param name="modelExecution">hydra model execution</param>
    /// <param name="submodelName">name of submodel</param>
    /// <param name="contexts">Contexts of standard rain weighted by area</param>
    void Write(HydraModelExecution modelExecution, string submodelName,
        List<HydraStandardRainWriterContext> contexts);
}
