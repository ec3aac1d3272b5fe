using System;
using System.Collections.Generic;
using System.Linq;
using FendaVia.Em2s;
using FendaVia.Influx.Entities;
using FendaVia.Influx.Hydra.Entities;
using FendaVia.Influx.Hydra.Project;
using FendaVia.Influx.Model.Hydraulic;
using FendaVia.Influx.Model.Hydraulic.Execution;

namespace FendaVia.Influx.Hydra.Execution
{
	/// <summary>
	/// Hydra specific boundaries conditions builder.
	/// </summary>
	public class HydraBoundariesConditionsBuilder : IHydraBoundariesConditionsBuilder
	{
		#region IHydraBoundariesConditionsBuilder Members

		/// <inheritdoc />
		public IEnumerable<HydraulicModelElementBoundariesInput> BuildSpecificBoundariesConditions(
			HydraModelRunStartInfo startInfo,
			HydraRunConfiguration runConfiguration)
		{
			var boundariesInputs = new List<HydraulicModelElementBoundariesInput>();

			var boundariesConfiguration = runConfiguration.HydraVariableBoundaryConfigurations;

			var modelInputDataQuery = new ModelInputDataQuery(startInfo.StartTime, startInfo.EndTime, startInfo.InputTimeStep);

			// A null conditional series counts as always applicable, so configurations with no
			// condition are always built.
			foreach (var boundaryConfiguration in boundariesConfiguration
				.Where(x => AreTimeSeriesApplicables(x.HydraVariableTimeSeries?.ConditionalTimeSeries, startInfo.TimeOfForecast)))
			{
				boundariesInputs.AddRange(ConvertAllTimeSeries(boundaryConfiguration, modelInputDataQuery));
			}

			return boundariesInputs;
		}

		/// <summary>
		/// Convert all time series of a boundary configuration.
		/// </summary>
		/// <param name="boundaryConfiguration">The boundary configuration.</param>
		/// <param name="modelInputDataQuery">The model input data query.</param>
		/// <returns>
		/// All corresponding hydraulic model element boundaries input.
		/// </returns>
		private static IEnumerable<HydraulicModelElementBoundariesInput> ConvertAllTimeSeries(
			HydraVariableBoundaryConfiguration boundaryConfiguration,
			ModelInputDataQuery modelInputDataQuery)
		{
			// A configuration without time series gives nothing; null time series are skipped, and
			// each remaining one gives one boundary input.
			foreach (var component in boundaryConfiguration.HydraVariableTimeSeries?.TimeSeriesCollection?.SelectNonNull() ?? Enumerable.Empty<HydraVariableBoundaryConfigurationTimeSeries>())
			{
				yield return ConvertTimeSeries(boundaryConfiguration, component, modelInputDataQuery);
			}
		}

		/// <summary>
		/// Convert hydra variable boundary configuration time series to hydraulic model element boundaries input.
		/// </summary>
		/// <param name="boundaryConfiguration">The boundary configuration.</param>
		/// <param name="timeSeries">The time series.</param>
		/// <param name="modelInputDataQuery">The model input data query.</param>
		/// <returns>
		/// Hydraulic model element boundaries input.
		/// </returns>
		private static HydraulicModelElementBoundariesInput ConvertTimeSeries(
			HydraVariableBoundaryConfiguration boundaryConfiguration,
			HydraVariableBoundaryConfigurationTimeSeries timeSeries,
			ModelInputDataQuery modelInputDataQuery)
		{
			// Samples are sorted by time so that the boundary input receives them in chronological
			// order.
			var timeSeriesValues = timeSeries.GetScalarDataSamples(modelInputDataQuery)
				.OrderBy(s => s.Time)
				.ToArray();

			var input = new HydraulicModelElementBoundariesInput(timeSeries.VariableId, boundaryConfiguration.Id, timeSeriesValues);

			input.AddSubModel(timeSeries.SubModel);
			input.AddGroupName(boundaryConfiguration.Name);

			return input;
		}

		/// <summary>
		/// Check if time series conditions are well applicables according to the time of forecast..
		/// </summary>
		/// <param name="condition">The condition.</param>
		/// <param name="timeOfForecast">The time of forecast.</param>
		/// <returns>
		/// True if conditions are applicable or condition is null.
		/// </returns>
		private static bool AreTimeSeriesApplicables(BoundaryConditionalTimeSeries condition, DateTime timeOfForecast)
		{
			// A null condition means the boundary applies unconditionally.
			return ((condition == null) || ((condition != null) && condition.IsApplicable(timeOfForecast)));
		}
		#endregion
	}
}
