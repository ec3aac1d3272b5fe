using FendaVia.Em2s;
using FendaVia.Influx.Hydra.Execution;

namespace FendaVia.Influx.Hydra
{
    /// <summary>
    /// Extensions Hydra <see cref="HydraModelExecution"/>.
    /// </summary>
    internal static class HydraModelExtensions
    {
        /// <summary>
        /// Obtient le nom du scénario.
        /// </summary>
        /// <param name="modelExecution"> La modélisation. </param>
        /// <returns> Le nom de scénario. </returns>
        internal static string GetScenarioName(this HydraModelExecution modelExecution)
        {
            // Throws at once on a null execution, so the failure does not surface later in
            // formatting.
            ValidationHelper.IsNotNull(modelExecution);

            // The escaped "h" is a literal letter and underscores replace colons, so the name can
            // be used in a path. For example, 2024-03-05 14:30 gives "2024_03_05_14h30". Two
            // forecasts in the same minute get the same name.
            return modelExecution.ForecastTime.ToString(Consts.ScenarioFormat);
        }
    }
}
