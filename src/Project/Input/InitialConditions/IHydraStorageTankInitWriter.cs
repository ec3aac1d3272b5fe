using System.Collections.Generic;
using FendaVia.Influx.Hydra.Project;
using FendaVia.Influx.Model.Hydraulic.Execution;

namespace FendaVia.Influx.Hydra.Project.Input.InitialConditions;

/// <summary>
///     Write the storage tank.
/// </summary>
public interface IHydraStorageTankInitWriter
{
    /// <summary>
    ///     Write storage tank.
    /// </summary>
    /// <param name="storageTankInitConditions">storage tank init conditions.</param>
    /// <returns>the text writer result.</returns>
    string Write(IList<HydraulicModelElementBoundariesInput> storageTankInitConditions);
}
