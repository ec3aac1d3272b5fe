/*
 * Registers form layouts for the Hydra entity types with the IFormMetadataService passed to
 * Configure. For each type it calls ForType to get a fluent builder, then chains Show calls to
 * pick properties, sometimes inside BeginGroup/EndGroup pairs whose titles come from
 * HydraResources. The class keeps no state of its own, and every registration goes into the
 * supplied service. HydraModel is the only type marked AsDropDownList. Two types are registered
 * with AllFieldsBehavior.AutoShow, and four types repeat the same GlobalSettings group that holds
 * only ProlongationLimit.
 */
using FendaVia.Em2s;
using FendaVia.Influx.Hydra.Entities;
using Lordetro.Em2s.Configuration;
using Lordetro.Em2s.Configuration.Services;
using System;
using System.Diagnostics.CodeAnalysis;

namespace FendaVia.Influx.Hydra
{
    /// <summary>
    /// Provides the methods used to configure the forms of the Hydra configuration entities.
    /// </summary>
    /// <seealso cref="IFormMetadataBuilder" />
    [ExcludeFromCodeCoverage]
    public class HydraConfigurationFormBuilder : IFormMetadataBuilder
    {
        /// <summary>
        /// Configures the specified metadata service.
        /// </summary>
        /// <param name="metadataService">The metadata service.</param>
        public void Configure(IFormMetadataService metadataService)
        {
            // The guard runs before anything else because every later line calls ForType on
            // metadataService.
            ValidationHelper.IsNotNull(metadataService);

            var modelMetadata = metadataService.ForType<HydraModel>();
            // Each BeginGroup is closed by EndGroup before the next group opens. The builder
            // returned by each call is chained into the next, so the whole layout is built in one
            // statement.
            modelMetadata.AsDropDownList()
                                        .BeginGroup(HydraResources.GlobalSettings)
                                            .Show(e => e.Projection)
                                            .Show(e => e.ExternalModelIds)
                                            .Show(e => e.ExecutableProfileName)
                                            .Show(e => e.ModelFolder)
                                        .EndGroup()
                                        .BeginGroup(HydraResources.Results)
                                            .Show(e => e.SaveOptions)
                                            .Show(e => e.FlowTimeSeries)
                                            .Show(e => e.SpeedTimeSeries)
                                            .Show(e => e.LevelTimeSeries)
                                            .Show(e => e.LevelPercentageTimeSeries)
                                            .Show(e => e.HydrologicInflowTimeSeries)
                                            .Show(e => e.VolumeTimeSeries)
                                            .Show(e => e.VolumePercentageTimeSeries)
                                         .EndGroup()
                                         .BeginComputedSeriesGroup()
                                         .Show(e => e.PerformanceSetupInputsTimeSeries)
                                         .Show(e => e.PerformanceExecuteModelTimeSeries)
                                         .Show(e => e.PerformanceReadResultsTimeSeries)
                                         .Show(e => e.PerformanceSaveResultsTimeSeries);


            // The run configuration has three groups. GlobalSettings covers timing and scheduling
            // values, BoundariesConditions lists the boundary and rule collections, and
            // InitialConditions holds the storage tank initial conditions.
            var hydraRunConfigurationMetadata = metadataService.ForType<HydraRunConfiguration>();
            hydraRunConfigurationMetadata.BeginGroup(HydraResources.GlobalSettings)
                                        .Show(e => e.Initialization)
                                        .Show(e => e.Hindcast)
                                        .Show(e => e.Forecast)
                                        .Show(e => e.InfluxScheduler)
                                        .Show(e => e.HotstartSaveOffset)
                                        .Show(e => e.Timeout)
                                        .Show(e => e.RunImmediatelyAfterStartup)
                                        .Show(e => e.RunHistoryToKeep)
                                        .Show(e => e.InputTimeStep)
                                        .Show(e => e.ReportStep)
                                        .Show(e => e.RainStep)
                                        .EndGroup()
                                            .BeginGroup(HydraResources.BoundariesConditions)
                                            .Show(e => e.FlowBoundaryConfigurations)
                                            .Show(e => e.LevelBoundaryConfigurations)
                                            .Show(e => e.ControlRuleGroups)
                                            .Show(e => e.EquipmentsConstraints)
                                            .Show(e => e.RainBoundaryConfigurations)
                                            .Show(e => e.HydraRainBoundaryConfigurations)
                                            .Show(e => e.DryWeatherInflowConfiguration)
                                            .Show(e => e.HydraVariableBoundaryConfigurations)
                                        .EndGroup()
                                        .BeginGroup(HydraResources.InitialConditions)
                                            .Show(e => e.HydraStorageTankLevelInitialConditions)
                                        .EndGroup();


            // The Results title is also used for the HydraModel results group, but this group
            // shows only the branch's SpeedTimeSeries.
            var branchMetadata = metadataService.ForType<HydraBranch>();
            branchMetadata.BeginGroup(HydraResources.Results)
                                    .Show(e => e.SpeedTimeSeries)
                          .EndGroup();

            // Only the valve Type is shown, under a Parameters group.
            var valveMetadata = metadataService.ForType<HydraValve>();
            valveMetadata.BeginGroup(HydraResources.Parameters)
                                    .Show(e => e.Type)
                          .EndGroup();


            // No group is opened here, so StorageTankLevelsInitialConditions is shown directly.
            var hydraStorageTankLevelInitialConditionsMetadata = metadataService.ForType<HydraStorageTankLevelInitialConditions>();
            hydraStorageTankLevelInitialConditionsMetadata.Show(e => e.StorageTankLevelsInitialConditions);

            var boundaryConfigurationLevelMetadata = metadataService.ForType<HydraLevelBoundaryConfiguration>();
            // Unlike the groups above, these BeginGroup calls pass false as a second argument. The
            // same overload is used for every control rule and boundary group below.
            boundaryConfigurationLevelMetadata.BeginGroup(HydraResources.GlobalSettings, false)
                                   .Show(e => e.ProlongationLimit)
                               .EndGroup()
                               .BeginGroup(HydraResources.TimeSeries, false)
                                   .Show(e => e.LevelBoundaryConditionalTimeSeries)
                               .EndGroup();

            // The valve rule and the pump rule have the same layout: one GlobalSettings group
            // holding only ProlongationLimit. A change to one usually needs the same change to the
            // other.
            var hydraValveControlRule = metadataService.ForType<HydraValveControlRule>();
            hydraValveControlRule.BeginGroup(HydraResources.GlobalSettings, false)
                .Show(e => e.ProlongationLimit)
                .EndGroup();

            var hydraPumpControlRule = metadataService.ForType<HydraPumpControlRule>();
            hydraPumpControlRule.BeginGroup(HydraResources.GlobalSettings, false)
                .Show(e => e.ProlongationLimit)
                .EndGroup();

            // Both properties are shown without a group, in the order they are chained.
            var hydraVariableConditionalTimeSeries = metadataService.ForType<HydraVariableConditionalTimeSeries>();
            hydraVariableConditionalTimeSeries.Show(e => e.TimeSeriesCollection)
                                                                  .Show(e => e.ConditionalTimeSeries);

            var hydraVariableBoundaryConfiguration = metadataService.ForType<HydraVariableBoundaryConfiguration>();
            // This follows the level boundary layout, with HydraVariableTimeSeries in place of
            // LevelBoundaryConditionalTimeSeries under the TimeSeries group.
            hydraVariableBoundaryConfiguration.BeginGroup(HydraResources.GlobalSettings, false)
                                                   .Show(e => e.ProlongationLimit)
                                               .EndGroup()
                                               .BeginGroup(HydraResources.TimeSeries, false)
                                                    .Show(e => e.HydraVariableTimeSeries)
                                               .EndGroup();

            // AllFieldsBehavior.AutoShow is passed here, while most registrations use the
            // single-argument overload. VariableId and SubModel are still named explicitly with
            // Show.
            var hydraVariableBoundaryConfigurationTimeSeries = metadataService.ForType<HydraVariableBoundaryConfigurationTimeSeries>(AllFieldsBehavior.AutoShow);
            hydraVariableBoundaryConfigurationTimeSeries.Show(e => e.VariableId)
                                                        .Show(e => e.SubModel);

            var rainBoundaryConfigurationMetadata = metadataService.ForType<HydraRainBoundaryConfiguration>();
            // The rain boundary uses a RainModel group titled from its own resource. The group
            // holds the time series and its RainDataScale.
            rainBoundaryConfigurationMetadata.BeginGroup(HydraResources.RainModel, false)
                                                  .Show(e => e.RainTimeSeries)
                                                  .Show(e => e.RainDataScale)
                                             .EndGroup();

            // Name and LevelInput are shown without a group.
            var hydraStorageTankLevelInitialConditionMetadata = metadataService.ForType<HydraStorageTankLevelInitialCondition>();
            hydraStorageTankLevelInitialConditionMetadata.Show(e => e.Name)
                                                         .Show(e => e.LevelInput);


            // The builder returned here is not used; the AutoShow behavior is the only setting
            // made for this type.
            metadataService.ForType<HydraStorageTankLevelInitialConditionLevelInput>(AllFieldsBehavior.AutoShow);
        }
    }
}
