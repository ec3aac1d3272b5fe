/*
 * Turns the Hydra variable boundary configurations of a run into boundary inputs for one execution
 * window. The build method keeps only the configurations whose condition applies at the forecast
 * time. Each non-null time series of a kept configuration then yields one input. Its samples, read
 * with a single query for start, end and time step, are sorted by time and tagged as a level
 * boundary with the series' sub-model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Influx.Entities;
using FendaVia.Influx.Hydra.Entities;
using FendaVia.Influx.Hydra.Project;
using FendaVia.Influx.Model.Hydraulic.Execution;

namespace FendaVia.Influx.Hydra.Execution
{
    /// <summary>
    /// Build <see cref="HydraulicModelElementBoundariesInput"/> from the start and end date of the execution with the
    /// time series and the timestep.
    /// </summary>
    public class HydraBoundariesConditionsBuilderMagesV1
    {
        /// <summary>
        /// The configuration is read again on each build call, so later changes to its boundary
        /// list are picked up.
        /// </summary>
        private readonly HydraRunConfiguration hydraRunConfiguration;

        /// <summary>
        /// Initializes a new instance of the <see cref="HydraBoundariesConditionsBuilderMagesV1"/> class.
        /// </summary>
        /// <param name="hydraRunConfiguration">The Hydra run configuration.</param>
        public HydraBoundariesConditionsBuilderMagesV1(HydraRunConfiguration hydraRunConfiguration)
        {
            this.hydraRunConfiguration = hydraRunConfiguration;
        }

        /// <summary>
        /// Builds the <see cref="HydraulicModelElementBoundariesInput"/> for this hydraulic input mapping factory.
        /// </summary>
        /// <returns> The <see cref="HydraulicModelElementBoundariesInput"/> </returns>
        public IEnumerable<HydraulicModelElementBoundariesInput> BuildLevelVariableBoundariesConditions(
            DateTime start,
            DateTime end,
            DateTime timeOfForecast,
            TimeSpan timeStep)
        {
            // Results are copied into a list, so the lazy per-series conversion and its sample
            // retrieval happen during this call.
            var result = new List<HydraulicModelElementBoundariesInput>();
            var boundaryConfigurations = this.hydraRunConfiguration.HydraVariableBoundaryConfigurations;
            // One query is shared by every time series, so all inputs cover the same start, end
            // and step.
            var modelInputDataQuery = new ModelInputDataQuery(start, end, timeStep);

            foreach (var boundaryConfiguration in boundaryConfigurations.Where(x => AreTimeSeriesApplicables(x.HydraVariableTimeSeries?.ConditionalTimeSeries, timeOfForecast)))
            {
                // A configuration with several time series adds several inputs, one per series.
                result.AddRange(ConvertAllTimeSeries(boundaryConfiguration, modelInputDataQuery));
            }

            return result;
        }

        private static IEnumerable<HydraulicModelElementBoundariesInput> ConvertAllTimeSeries(
            HydraVariableBoundaryConfiguration boundaryConfiguration,
            ModelInputDataQuery modelInputDataQuery)
        {
            // A null HydraVariableTimeSeries also passes the filter; it gives no time series here.
            foreach (var timeSeries in boundaryConfiguration.HydraVariableTimeSeries?.TimeSeriesCollection?.SelectNonNull() ?? Enumerable.Empty<HydraVariableBoundaryConfigurationTimeSeries>())
            {
                // Null entries in the collection are skipped by SelectNonNull, so they give no
                // input.
                yield return ConvertTimeSeries(boundaryConfiguration, timeSeries, modelInputDataQuery);
            }
        }

        private static HydraulicModelElementBoundariesInput ConvertTimeSeries(
            HydraVariableBoundaryConfiguration boundaryConfiguration,
            HydraVariableBoundaryConfigurationTimeSeries timeSeries,
            ModelInputDataQuery modelInputDataQuery)
        {
            // Samples are sorted ascending by time whatever order the series returns them in.
            var dataSamples = timeSeries.GetScalarDataSamples(modelInputDataQuery).OrderBy(s => s.Time).ToArray();
            // Each input is keyed by the series' variable id and linked to its configuration's id.
            var boundariesInput = new HydraulicModelElementBoundariesInput(timeSeries.VariableId, boundaryConfiguration.Id, dataSamples);
            // Every variable boundary input is marked as a level boundary condition.
            boundariesInput.AddLevelBoundaryConditionType();
            boundariesInput.AddSubModel(timeSeries.SubModel);
            return boundariesInput;
        }

        private static bool AreTimeSeriesApplicables(BoundaryConditionalTimeSeries? condition, DateTime timeOfForecast)
        {
            // A null condition counts as always applicable. Otherwise IsApplicable decides for the
            // given forecast time.
            return condition == null || (condition != null && condition.IsApplicable(timeOfForecast));
        }
    }
}
