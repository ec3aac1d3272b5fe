/*
 * A hydraulic model entity whose contents come from an external model folder. The constructor
 * gives each result time series a key-value table series backed by a ModelTableDataSource.
 * SynchronizeAsync runs the HTML Hydra import against a fresh import context and reports the
 * entities that the import added, updated or deleted. OnValidate checks the name format, the
 * series references and that the folder exists. OnSaveInfluxEntity recreates any result series
 * that were cleared, and turns off volume result saving for MagesV1 models.
 */
using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;
using Lordetro.Em2s.Configuration.Services;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Influx.Configuration;
using FendaVia.Influx.Entities;
using FendaVia.Influx.Hydra.Configuration;
using FendaVia.Influx.Model.Hydraulic;
using FendaVia.Influx.Package.Configuration;
using FendaVia.Influx.Service;
using FendaVia.Influx.TimeSeries;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace FendaVia.Influx.Hydra.Entities;

[DataContract(Namespace = Consts.DataContractNamespace)]
[LocalizableDisplayName(typeof(HydraResources), nameof(HydraResources.HydraModel))]
public class HydraModel : HydraulicModel
{
    public HydraModel()
    {
        // The reference must exist before the next assignment, because the
        // HydrologicInflowTimeSeries setter writes into this reference's Instance.
        HydrologicInflowTimeSeriesReference = new EntityReference<KeyValueTableTimeSeries>(true);
        this.HydrologicInflowTimeSeries = new KeyValueTableTimeSeries
        {
            Source = new ModelTableDataSource()
        };
        this.LevelTimeSeries = new KeyValueTableTimeSeries
        {
            Source = new ModelTableDataSource()
        };
        this.FlowTimeSeries = new KeyValueTableTimeSeries
        {
            Source = new ModelTableDataSource()
        };
        this.SpeedTimeSeries = new KeyValueTableTimeSeries
        {
            Source = new ModelTableDataSource()
        };
        this.VolumeTimeSeries = new KeyValueTableTimeSeries
        {
            Source = new ModelTableDataSource()
        };
        this.LevelPercentageTimeSeries = new KeyValueTableTimeSeries
        {
            Source = new ModelTableDataSource()
        };
        this.VolumePercentageTimeSeries = new KeyValueTableTimeSeries
        {
            Source = new ModelTableDataSource()
        };
    }

    public override bool RequiresInput => false;

    [DataMember]
    [ConfigurationPersistable]
    [Required]
    [LocalizableDisplayName(typeof(HydraResources), nameof(HydraResources.ExecutableProfileName))]
    public string ExecutableProfileName { get; set; }

    [DataMember]
    [ConfigurationPersistable]
    [Required]
    [LocalizableDisplayName(typeof(HydraResources), nameof(HydraResources.ModelFolder))]
    public string ModelFolder { get; set; }

    [DataMember]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(HydraResources), nameof(HydraResources.MagesV1Model))]
    public bool MagesV1Model { get; set; }

    public override bool ReduceControlRulesIntervals => true;

    /// <summary>
    /// This wraps the private reference below; only that reference is serialized and persisted.
    /// </summary>
    public KeyValueTableTimeSeries HydrologicInflowTimeSeries
    {
        get => HydrologicInflowTimeSeriesReference.Instance;
        set => HydrologicInflowTimeSeriesReference.Instance = value;
    }

    /// <summary>
    /// The serialized member takes the public property's name, so stored data uses
    /// HydrologicInflowTimeSeries, not the private reference name.
    /// </summary>
    [DataMember(Name = nameof(HydrologicInflowTimeSeries))]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(HydraResources), nameof(HydraResources.HydrologicInflowTimeSeries))]
    [StandardInfluxQuantity(StandardQuantities.Flow)]
    private EntityReference<KeyValueTableTimeSeries> HydrologicInflowTimeSeriesReference { get; set; }

    [ExcludeFromCodeCoverage]
    public override Task<AssetProviderSynchronizationResult> SynchronizeAsync(AssetConnectorContext context)
    {
        // The import records its changes in this local context, and they are read back after
        // Update returns. All work runs synchronously, so the result is returned as an already
        // completed task.
        ImportContext importContext = new ImportContext(this.ServiceProvider.GetService<IConfigurationApplication>());

        IHtmlHydraImportService hydraImportService = this.ServiceProvider.GetService<IHtmlHydraImportService>();
        hydraImportService.Update(importContext, this.Id);

        IEnumerable<EntityBase> addedEntities = importContext.GetAddedEntities();
        IEnumerable<EntityBase> updatedEntities = importContext.GetUpdatedEntities();
        IEnumerable<Guid> deletedEntities = importContext.GetDeletedEntities();

        AssetProviderSynchronizationResult result = AssetProviderSynchronizationResultBuilder.Create()
            .WithAddedEntities(addedEntities)
            .WithUpdatedEntities(updatedEntities)
            .WithDeletedEntities(deletedEntities).Build();

        return Task.FromResult(result);
    }

    protected override void OnValidate(IObjectValidationContext context)
    {
        base.OnValidate(context);

        // A name must start with an ASCII letter followed only by letters, digits or underscores.
        // For example, "Model_1" passes, while "1Model" and "My Model" fail. A null name is tested
        // as empty, which fails.
        Regex namePattern = new ("^[a-zA-Z][a-zA-Z0-9_]*$");
        if (!namePattern.IsMatch(Name ?? string.Empty))
        {
            context.AddError(new ObjectValidationError(ObjectValidationErrorType.CriticalWarning, HydraResources.InvalidModelName));
        }

        context.CheckEntityReferenceIsNotNull(this, LevelTimeSeriesReference, SpeedTimeSeriesReference, FlowTimeSeriesReference, VolumeTimeSeriesReference, HydrologicInflowTimeSeriesReference, LevelPercentageTimeSeriesReference, VolumePercentageTimeSeriesReference);

        // Directory.Exists returns false for a null or empty path as well, so an unset folder also
        // raises this warning.
        if (!Directory.Exists(this.ModelFolder))
        {
            context.AddError(new ObjectValidationError(ObjectValidationErrorType.CriticalWarning, HydraResources.ModelFolderPathError.FormatCurrentUICulture(HydraResources.ModelFolder)));
        }
    }

    protected override void OnSaveInfluxEntity(IInfluxEntitySaveChangesContext context)
    {
        base.OnSaveInfluxEntity(context);

        // The inflow series is given the Flow quantity, matching the StandardInfluxQuantity
        // attribute on its reference.
        ApplyQuantityIfNotSet(this.HydrologicInflowTimeSeries, StandardQuantities.Flow, context);

        // The constructor already sets these series, so the following null checks only matter when
        // a series has since been cleared or was never assigned. In that case, a series is
        // recreated with a localized name before saving.
        if (this.VolumeTimeSeries is null)
        {
            VolumeTimeSeries = new KeyValueTableTimeSeries
            {
                Name = HydraResources.VolumeTimeSeries,
                Source = new ModelTableDataSource()
            };
        }

        // This runs on every save and only ever sets the option to false; clearing MagesV1Model
        // later does not turn volume results back on.
        if (MagesV1Model)
        {
            this.SaveOptions.ModelResultOption.SaveVolumeResults = false;
        }

        if (this.LevelPercentageTimeSeries is null)
        {
            LevelPercentageTimeSeries = new KeyValueTableTimeSeries
            {
                Name = HydraResources.LevelPercentageTimeSeries,
                Source = new ModelTableDataSource()
            };
        }

        if (this.VolumePercentageTimeSeries is null)
        {
            VolumePercentageTimeSeries = new KeyValueTableTimeSeries
            {
                Name = HydraResources.VolumePercentageTimeSeries,
                Source = new ModelTableDataSource()
            };
        }
    }
}
