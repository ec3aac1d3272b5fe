/*
 * Builds the spatial rain input for a Hydra run from a rain boundary configuration. Both arguments
 * must be non-null. Rain samples are taken from the configured series over the run's start-to-end
 * window, and samples flagged as missing are dropped. The remaining samples are passed on together
 * with the configured rain data scale.
 */
using System.Linq;
using FendaVia.Em2s;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Influx.Hydra.Entities;
using FendaVia.Influx.TimeSeries;

namespace FendaVia.Influx.Hydra.Execution
{
    public static class HydraRainBoundariesConditionConverter
    {
        public static HydraSpatialRainBoundariesInput BuildSpatialRainBoundaryCondition(HydraRainBoundaryConfiguration hydraRainBoundaryConfiguration, HydraModelRunStartInfo hydraRunStartInfo)
        {
            ValidationHelper.IsNotNull(hydraRainBoundaryConfiguration);
            ValidationHelper.IsNotNull(hydraRunStartInfo);

            var rainData = hydraRainBoundaryConfiguration.RainTimeSeries
                .GetBestDataSamples(hydraRunStartInfo.StartTime, hydraRunStartInfo.EndTime).Where(x => x.IsNotMissing());

            return new HydraSpatialRainBoundariesInput(rainData.ToArray(), hydraRainBoundaryConfiguration.RainDataScale);
        }
    }
}
