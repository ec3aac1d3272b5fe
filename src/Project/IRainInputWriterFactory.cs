using System.Collections.Generic;
using FendaVia.Influx.Configuration;
using FendaVia.Influx.Hydra.Entities;
using FendaVia.Influx.Model.Hydraulic.Execution;

namespace FendaVia.Influx.Hydra.Project;

/// <summary>
///     Factory that create the right rain input writer.
/// </summary>
public interface IRainInputWriterFactory
{
    /// <summary>
    ///     Get writer.
    /// </summary>
    /// <param name="rainBoundaries">rainHydraulicModelBoundariesInput.</param>
    IHydraRainInputWriter Create(IList<HydraulicModelRainBoundariesInput> rainBoundaries);
}
