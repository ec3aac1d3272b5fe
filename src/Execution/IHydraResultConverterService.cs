using System.Collections.Generic;
using System.Linq;
using FendaVia.Influx.Hydra.Project;
using FendaVia.Influx.Model.Hydraulic;
using FendaVia.Influx.Model.Hydraulic.Execution;

namespace FendaVia.Influx.Hydra.Execution;

/// <summary>
/// Represent hydra executable.
/// </summary>
public interface IHydraResultConverterService
{
    /// <summary>
    /// Get a list of hydraulic model element result from a hydra run result.
    /// </summary>
    /// <param name="query">the query.</param>
    /// <param name="hydraResults">results.</param>
    /// <param name="resamplingOption">resampling to apply to timeseries result</param>
    /// <returns>a collection of <see cref="HydraulicModelElementResults" />.</returns>
    IList<HydraulicModelElementResults> ConvertRunResult(HydraulicReadResultQuery query,
        HydraRunElementResults hydraResults, HydraRunResamplingOption resamplingOption);
}
