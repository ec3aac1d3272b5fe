/*
 * Run settings for a Hydra model. The input, report and rain steps all default to five minutes. It
 * also holds a complex-mode scalar series, a dry-weather inflow reference, and collections of
 * variable boundaries, rain boundaries and storage tank initial conditions. Each public list or
 * property wraps a private serialized reference or collection that is stored under the public
 * name. OnValidate adds Hydra-specific checks after the base run configuration checks.
 */
using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Influx.Model.Hydraulic;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace FendaVia.Influx.Hydra.Entities;

[DataContract(Namespace = Consts.DataContractNamespace)]
[LocalizableDisplayName(typeof(HydraResources), nameof(HydraResources.HydraRunConfiguration))]
public class HydraRunConfiguration : RunConfiguration
{
    public HydraRunConfiguration()
    {
        this.ReportStep = TimeSpan.FromMinutes(5);
        this.RainStep = TimeSpan.FromMinutes(5);
        // All references and collections are created here, so the wrapper properties do not
        // dereference null on a new instance.
        this.UseComplexModeTimeSeriesReference = new ScalarTimeSeriesReference(false);
        this.HydraRainBoundaryConfigurationsCollection = new EntityCollection<HydraRainBoundaryConfiguration>();
        this.HydraVariableBoundaryConfigurationsCollection = new EntityCollection<HydraVariableBoundaryConfiguration>();
        this.HydraDryWeatherInflowConfigurationReference = new EntityReference<DryWeatherInflowConfiguration>();
        this.HydraStorageTankLevelInitialConditionsCollection = new EntityCollection<HydraStorageTankLevelInitialConditions>();
        this.InputTimeStep = TimeSpan.FromMinutes(5);
    }

    [DataMember]
    [ConfigurationPersistable]
    [PositiveValue(true)]
    [LocalizableDisplayName(typeof(HydraResources), nameof(HydraResources.InputDataTimeStep))]
    public TimeSpan InputTimeStep { get; set; }

    [LocalizableDisplayName(typeof(HydraResources), nameof(HydraResources.ReportStep))]
    [DataMember]
    [ConfigurationPersistable]
    [PositiveValue(false)]
    public TimeSpan ReportStep { get; set; }

    [LocalizableDisplayName(typeof(HydraResources), nameof(HydraResources.RainStep))]
    [DataMember]
    [ConfigurationPersistable]
    [PositiveValue(false)]
    public TimeSpan RainStep { get; set; }

    [ShowTimeSeriesInHierarchy]
    public ScalarTimeSeries UseComplexModeTimeSeries
    {
        get => this.UseComplexModeTimeSeriesReference.Instance;
        set => this.UseComplexModeTimeSeriesReference.Instance = value;
    }

    /// <summary>
    /// These lists expose the Collection of the private EntityCollection members, which are the
    /// ones persisted.
    /// </summary>
    public IList<HydraVariableBoundaryConfiguration> HydraVariableBoundaryConfigurations => this.HydraVariableBoundaryConfigurationsCollection.Collection;
    public IList<HydraRainBoundaryConfiguration> HydraRainBoundaryConfigurations => HydraRainBoundaryConfigurationsCollection.Collection;

    public DryWeatherInflowConfiguration DryWeatherInflowConfiguration
    {
        get => this.HydraDryWeatherInflowConfigurationReference.Instance;
        set => this.HydraDryWeatherInflowConfigurationReference.Instance = value;
    }

    public IList<HydraStorageTankLevelInitialConditions> HydraStorageTankLevelInitialConditions => this.HydraStorageTankLevelInitialConditionsCollection.Collection;

    /// <summary>
    /// The reference is stored under the public DryWeatherInflowConfiguration name, as are the
    /// other private members below.
    /// </summary>
    [DataMember(Name = nameof(DryWeatherInflowConfiguration))]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(HydraResources), nameof(HydraResources.FieldHydraDryWeatherInflowConfiguration))]
    private EntityReference<DryWeatherInflowConfiguration> HydraDryWeatherInflowConfigurationReference { get; set; }

    [LocalizableDisplayName(typeof(HydraResources), nameof(HydraResources.UseComplexModeTimeSeries))]
    [DataMember(Name = nameof(UseComplexModeTimeSeries))]
    [ConfigurationPersistable]
    private ScalarTimeSeriesReference UseComplexModeTimeSeriesReference { get; set; }

    [DataMember(Name = nameof(HydraVariableBoundaryConfigurations))]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(HydraResources), nameof(HydraResources.FieldHydraVariableBoundaryConfigurations))]
    private EntityCollection<HydraVariableBoundaryConfiguration> HydraVariableBoundaryConfigurationsCollection { get; set; }

    [DataMember(Name = nameof(HydraRainBoundaryConfigurations))]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(HydraResources), nameof(HydraResources.FieldHydraRainBoundaryConfigurations))]
    private EntityCollection<HydraRainBoundaryConfiguration> HydraRainBoundaryConfigurationsCollection { get; set; }

    [DataMember(Name = nameof(HydraStorageTankLevelInitialConditions))]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(HydraResources), nameof(HydraResources.FieldHydraStorageTankLevelInitialConditions))]
    private EntityCollection<HydraStorageTankLevelInitialConditions> HydraStorageTankLevelInitialConditionsCollection { get; set; }

    protected override void OnValidate(IObjectValidationContext context)
    {
        base.OnValidate(context);

        // For example, a hotstart save offset of 2 hours with a hindcast of 1 hour gives a
        // critical warning.
        if (HotstartSaveOffset > this.Hindcast)
        {
            context.AddError(
                new ObjectValidationError(
                    ObjectValidationErrorType.CriticalWarning,
                    HydraResources.HotstartSaveOffsetIsGreaterThanHindcastError));
        }

        // Hydra-specific rain boundaries and the base RainBoundaryConfigurations are mutually
        // exclusive; having one of each raises this warning.
        if (HydraRainBoundaryConfigurations.Count > 0 && RainBoundaryConfigurations.Count > 0)
        {
            context.AddError(
                new ObjectValidationError(
                    ObjectValidationErrorType.CriticalWarning,
                    HydraResources.OnlyStandardOrSpecificRainBoundariesConditions));
        }

        // At most one Hydra rain boundary is allowed, so two or more add an error even when no
        // standard rain boundaries exist.
        if (HydraRainBoundaryConfigurations.Count > 1)
        {
            context.AddError(HydraResources.HydraRunConfigurationNoHydraRainBoundaryConfigurationError);
        }

        // Without a scheduler there is no period to check. With one, a period of 15 minutes
        // against an offset of 10 minutes gives only a warning, not an error.
        if (this.InfluxScheduler is not null)
        {
            // VALIDATE SCHEDULER PERIOD
            if (this.InfluxScheduler.Period.TimeSpan.TotalSeconds != this.HotstartSaveOffset.TotalSeconds)
            {
                context.AddWarning(
                    HydraResources.RunConfigurationSchedulerPeriodDiffersHotstartSaveOffsetError);
            }
        }
    }
}
