/*
 * Turns dry weather inflow element configurations into inflow records for a run starting at
 * startRunTime. For each element, the waste water and infiltration reference volumes come from the
 * element's time series when a recent enough sample exists, and from the element's default volume
 * otherwise. Both scaling ratios are set to the fixed ScalingRatio. The freshness window runs from
 * startRunTime minus MaximumAgeOfTheDataDays up to startRunTime, with both ends in UTC.
 */
using FendaVia.Em2s;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Influx.Hydra.Execution;
using FendaVia.Influx.Model.Hydraulic;

namespace FendaVia.Influx.Hydra.Project
{
    /// <summary>
    /// This is the converter of the dry weather inflow configurations.
    /// </summary>
    public class HydraDryWeatherInflowConverter : IHydraDryWeatherInflowConverter
    {
        private const double ScalingRatio = 1.0;

        /// <inheritdoc />
        public IList<HydraDryWeatherInflow> Convert(DateTime startRunTime, IEnumerable<DryWeatherInflowElementConfiguration> configs)
        {
            ValidationHelper.IsNotNull(configs);

            var inflows = new List<HydraDryWeatherInflow>();
            foreach (var element in configs)
            {
                // Example: a run at 10:00 with MaximumAgeOfTheDataDays = 2 gives a window starting
                // two days earlier at 10:00. A sample older than that falls back to the default in
                // GetVolume.
                var start = (startRunTime - TimeSpan.FromDays(element.MaximumAgeOfTheDataDays)).ToUniversalTime();
                var end = startRunTime.ToUniversalTime();
                var wasteWater = GetVolume(
                    element.WasteWaterVolumeTimeSeries,
                    element.DefaultWasteWaterVolume,
                    start,
                    end);
                var infiltration = GetVolume(
                    element.InfiltrationWaterVolumeTimeSeries,
                    element.DefaultInfiltrationWaterVolume,
                    start,
                    end);

                inflows.Add(new HydraDryWeatherInflow
                {
                    AreaName = element.AreaName,
                    WasteWaterScalingRatio = ScalingRatio,
                    InfiltrationWaterScalingRatio = ScalingRatio,
                    WasteWaterReferenceVolume = wasteWater,
                    InfiltrationWaterReferenceVolume = infiltration,
                });
            }

            return inflows;
        }

        /// <summary>
        /// Takes the sample the series reports as valid at end. A missing series, a missing sample,
        /// or a sample timed before start all return defaultVolume. A sample exactly at start is
        /// still used.
        /// </summary>
        private double GetVolume(ScalarTimeSeries? volume, double defaultVolume, DateTime start, DateTime end)
        {
            var lastDataSample = volume?.GetValidDataSample(end);
            if (lastDataSample == null)
            {
                return defaultVolume;
            }

            if (lastDataSample.Time >= start)
            {
                return lastDataSample.Value;
            }

            return defaultVolume;
        }
    }
}
