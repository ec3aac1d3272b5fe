// Stand-in for the host platform (not the real host): the run configuration of a hydraulic model
// and the configurations it runs with (flow, level and rain boundaries, dry weather inflow,
// equipment constraints, control rule groups).
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Influx.Entities;

namespace FendaVia.Influx.Model.Hydraulic
{
    /// <summary>How a run starts.</summary>
    public enum RunInitialization
    {
        /// <summary>From the state saved by the previous run when there is one.</summary>
        Hotstart,

        /// <summary>Always from the model's initial state.</summary>
        Coldstart,
    }

    /// <summary>
    /// How and when a hydraulic model (<see cref="Model"/>, the parent) runs: the time window around
    /// the time of forecast, the schedule, and the configurations the run uses.
    /// </summary>
    [DataContract(Namespace = DataContractConstants.InfluxNamespace)]
    public class RunConfiguration : HydraulicModelElement
    {
        public RunConfiguration()
        {
            Timeout = TimeSpan.FromHours(1);
            FlowBoundaryConfigurationsCollection = new EntityCollection<FlowBoundaryConfiguration>();
            LevelBoundaryConfigurationsCollection = new EntityCollection<LevelBoundaryConfiguration>();
            RainBoundaryConfigurationsCollection = new EntityCollection<RainBoundaryConfiguration>();
            ControlRuleGroupsCollection = new EntityCollection<ModelControlRuleGroup>();
            EquipmentsConstraintsCollection = new EntityCollection<EquipmentConstraints>();
        }

        /// <summary>Gets or sets the model the configuration runs.</summary>
        public HydraulicModel Model
        {
            get => Parent as HydraulicModel;
            set => Parent = value;
        }

        [DataMember]
        [ConfigurationPersistable]
        public RunInitialization Initialization { get; set; }

        /// <summary>Gets or sets the time the run starts before the time of forecast.</summary>
        [DataMember]
        [ConfigurationPersistable]
        [PositiveValue(false)]
        public TimeSpan Hindcast { get; set; }

        /// <summary>Gets or sets the time the run goes on after the time of forecast.</summary>
        [DataMember]
        [ConfigurationPersistable]
        [PositiveValue(false)]
        public TimeSpan Forecast { get; set; }

        /// <summary>Gets or sets the schedule of the runs; null for runs on demand only.</summary>
        [DataMember]
        [ConfigurationPersistable]
        public InfluxScheduler InfluxScheduler { get; set; }

        /// <summary>Gets or sets when, from the run start, the state used by the next run is saved.</summary>
        [DataMember]
        [ConfigurationPersistable]
        [PositiveValue(false)]
        public TimeSpan HotstartSaveOffset { get; set; }

        /// <summary>Gets or sets the longest time a run may take.</summary>
        [DataMember]
        [ConfigurationPersistable]
        [PositiveValue(true)]
        public TimeSpan Timeout { get; set; }

        [DataMember]
        [ConfigurationPersistable]
        public bool RunImmediatelyAfterStartup { get; set; }

        /// <summary>Gets or sets how many past runs are kept.</summary>
        [DataMember]
        [ConfigurationPersistable]
        [PositiveValue(false)]
        public int RunHistoryToKeep { get; set; }

        public IList<FlowBoundaryConfiguration> FlowBoundaryConfigurations => FlowBoundaryConfigurationsCollection.Collection;

        public IList<LevelBoundaryConfiguration> LevelBoundaryConfigurations => LevelBoundaryConfigurationsCollection.Collection;

        public IList<RainBoundaryConfiguration> RainBoundaryConfigurations => RainBoundaryConfigurationsCollection.Collection;

        public IList<ModelControlRuleGroup> ControlRuleGroups => ControlRuleGroupsCollection.Collection;

        public IList<EquipmentConstraints> EquipmentsConstraints => EquipmentsConstraintsCollection.Collection;

        /// <summary>Gets the control rules of every group, each once.</summary>
        public IEnumerable<ModelControlRuleBase> ControlRules =>
            ControlRuleGroups.SelectNonNull().SelectMany(group => group.ControlRules).SelectNonNull().Distinct();

        [DataMember(Name = nameof(FlowBoundaryConfigurations))]
        [ConfigurationPersistable]
        private EntityCollection<FlowBoundaryConfiguration> FlowBoundaryConfigurationsCollection { get; set; }

        [DataMember(Name = nameof(LevelBoundaryConfigurations))]
        [ConfigurationPersistable]
        private EntityCollection<LevelBoundaryConfiguration> LevelBoundaryConfigurationsCollection { get; set; }

        [DataMember(Name = nameof(RainBoundaryConfigurations))]
        [ConfigurationPersistable]
        private EntityCollection<RainBoundaryConfiguration> RainBoundaryConfigurationsCollection { get; set; }

        [DataMember(Name = nameof(ControlRuleGroups))]
        [ConfigurationPersistable]
        private EntityCollection<ModelControlRuleGroup> ControlRuleGroupsCollection { get; set; }

        [DataMember(Name = nameof(EquipmentsConstraints))]
        [ConfigurationPersistable]
        private EntityCollection<EquipmentConstraints> EquipmentsConstraintsCollection { get; set; }

        protected override void OnValidate(IObjectValidationContext context)
        {
            base.OnValidate(context);

            if (Model == null)
            {
                context.AddError($"The run configuration '{Name}' has no model.");
            }

            if (InfluxScheduler != null && InfluxScheduler.Period?.TimeSpan <= TimeSpan.Zero)
            {
                context.AddError($"The schedule of the run configuration '{Name}' has no period.");
            }
        }
    }

    /// <summary>
    /// The series of one boundary node: a mixed input of time series for <see cref="NodeId"/>.
    /// </summary>
    [DataContract(Namespace = DataContractConstants.InfluxNamespace)]
    public class BoundaryNodeTimeSeries : ModelMixedInputDouble
    {
        /// <summary>Gets or sets the id of the node in the model structure.</summary>
        [DataMember]
        [ConfigurationPersistable]
        public string NodeId { get; set; }
    }

    /// <summary>
    /// Boundary series per node, applied when <see cref="ConditionalTimeSeries"/> holds (always
    /// when it is null).
    /// </summary>
    [DataContract(Namespace = DataContractConstants.InfluxNamespace)]
    public class BoundaryNodeConditionalTimeSeries
    {
        [DataMember]
        [ConfigurationPersistable]
        public BoundaryConditionalTimeSeries ConditionalTimeSeries { get; set; }

        [DataMember]
        [ConfigurationPersistable]
        public Collection<BoundaryNodeTimeSeries> TimeSeriesCollection { get; set; } = new Collection<BoundaryNodeTimeSeries>();

        /// <summary>Tells whether the series apply to a run of time of forecast <paramref name="timeOfForecast"/>.</summary>
        public bool IsApplicable(DateTime timeOfForecast) => ConditionalTimeSeries == null || ConditionalTimeSeries.IsApplicable(timeOfForecast);
    }

    /// <summary>A node of a flow boundary whose flow is the entry <see cref="Key"/> of a table series.</summary>
    [DataContract(Namespace = DataContractConstants.InfluxNamespace)]
    public class FlowBoundaryNodeMapping
    {
        /// <summary>Gets or sets the id of the node in the model structure.</summary>
        [DataMember]
        [ConfigurationPersistable]
        public string NodeId { get; set; }

        /// <summary>Gets or sets the entry of <see cref="FlowBoundaryConfiguration.MappingTimeSeries"/> that holds the flow.</summary>
        [DataMember]
        [ConfigurationPersistable]
        public string Key { get; set; }
    }

    /// <summary>
    /// Flows imposed on nodes: either mapped from a table series (<see cref="Mapping"/>, which
    /// wins when not empty) or given per node (<see cref="FlowBoundaryConditionalTimeSeries"/>).
    /// </summary>
    [DataContract(Namespace = DataContractConstants.InfluxNamespace)]
    public class FlowBoundaryConfiguration : HydraulicModelElement
    {
        public FlowBoundaryConfiguration()
        {
            Mapping = new Collection<FlowBoundaryNodeMapping>();
            FlowBoundaryConditionalTimeSeries = new BoundaryNodeConditionalTimeSeries();
            MappingTimeSeriesReference = new EntityReference<KeyValueTableTimeSeries>();
        }

        [DataMember]
        [ConfigurationPersistable]
        public Collection<FlowBoundaryNodeMapping> Mapping { get; set; }

        /// <summary>Gets or sets the table series the <see cref="Mapping"/> reads.</summary>
        public KeyValueTableTimeSeries MappingTimeSeries
        {
            get => MappingTimeSeriesReference.Instance;
            set => MappingTimeSeriesReference.Instance = value;
        }

        [DataMember]
        [ConfigurationPersistable]
        public BoundaryNodeConditionalTimeSeries FlowBoundaryConditionalTimeSeries { get; set; }

        [DataMember(Name = nameof(MappingTimeSeries))]
        [ConfigurationPersistable]
        [StandardInfluxQuantity(StandardQuantities.Flow)]
        private EntityReference<KeyValueTableTimeSeries> MappingTimeSeriesReference { get; set; }

        protected override void OnValidate(IObjectValidationContext context)
        {
            base.OnValidate(context);

            if (Mapping?.Count > 0 && MappingTimeSeries == null)
            {
                context.AddError($"The flow boundary '{Name}' maps nodes but has no table series to read.");
            }
        }
    }

    /// <summary>
    /// Levels imposed on nodes (<see cref="LevelBoundaryConditionalTimeSeries"/>).
    /// </summary>
    [DataContract(Namespace = DataContractConstants.InfluxNamespace)]
    public class LevelBoundaryConfiguration : HydraulicModelElement
    {
        public LevelBoundaryConfiguration()
        {
            LevelBoundaryConditionalTimeSeries = new BoundaryNodeConditionalTimeSeries();
        }

        [DataMember]
        [ConfigurationPersistable]
        public BoundaryNodeConditionalTimeSeries LevelBoundaryConditionalTimeSeries { get; set; }
    }

    /// <summary>The rain of one catchment: a mixed input of rain intensity series.</summary>
    [DataContract(Namespace = DataContractConstants.InfluxNamespace)]
    public class RainBoundaryCatchmentTimeSeries : ModelMixedInputDouble
    {
        /// <summary>Gets or sets the id of the catchment in the model structure.</summary>
        [DataMember]
        [ConfigurationPersistable]
        public string CatchmentId { get; set; }
    }

    /// <summary>
    /// Rain on catchments, one series per catchment (the standard rain boundaries).
    /// </summary>
    [DataContract(Namespace = DataContractConstants.InfluxNamespace)]
    public class RainBoundaryConfiguration : HydraulicModelElement
    {
        [DataMember]
        [ConfigurationPersistable]
        public Collection<RainBoundaryCatchmentTimeSeries> TimeSeriesCollection { get; set; } = new Collection<RainBoundaryCatchmentTimeSeries>();
    }

    /// <summary>
    /// The dry weather inflow of a model: reference volumes per area.
    /// </summary>
    [DataContract(Namespace = DataContractConstants.InfluxNamespace)]
    public class DryWeatherInflowConfiguration : HydraulicModelElement
    {
        [DataMember]
        [ConfigurationPersistable]
        public Collection<DryWeatherInflowElementConfiguration> Elements { get; set; } = new Collection<DryWeatherInflowElementConfiguration>();
    }

    /// <summary>
    /// The dry weather inflow of one area: the last waste water and infiltration volumes measured
    /// within <see cref="MaximumAgeOfTheDataDays"/> days, or the default volumes.
    /// </summary>
    [DataContract(Namespace = DataContractConstants.InfluxNamespace)]
    public class DryWeatherInflowElementConfiguration
    {
        [DataMember]
        [ConfigurationPersistable]
        public string AreaName { get; set; }

        [DataMember]
        [ConfigurationPersistable]
        [PositiveValue(false)]
        public int MaximumAgeOfTheDataDays { get; set; }

        [DataMember]
        [ConfigurationPersistable]
        public ScalarTimeSeries WasteWaterVolumeTimeSeries { get; set; }

        [DataMember]
        [ConfigurationPersistable]
        public double DefaultWasteWaterVolume { get; set; }

        [DataMember]
        [ConfigurationPersistable]
        public ScalarTimeSeries InfiltrationWaterVolumeTimeSeries { get; set; }

        [DataMember]
        [ConfigurationPersistable]
        public double DefaultInfiltrationWaterVolume { get; set; }
    }

    /// <summary>
    /// Ties model elements to plant equipment: each mapping pairs a model element
    /// (<see cref="EquipmentConstraintHydraulicSingleElementRuleMapping.ModelEntityIdentifier"/>)
    /// with a plant equipment mnemonic.
    /// </summary>
    [DataContract(Namespace = DataContractConstants.InfluxNamespace)]
    public class EquipmentConstraints : HydraulicModelElement
    {
        [DataMember]
        [ConfigurationPersistable]
        public Collection<EquipmentConstraintHydraulicSingleElementRuleMapping> EquipmentConstraintHydraulicSingleElementRulesMapping { get; set; }
            = new Collection<EquipmentConstraintHydraulicSingleElementRuleMapping>();
    }

    /// <summary>A model element (its external id) paired with a plant equipment (its mnemonic).</summary>
    [DataContract(Namespace = DataContractConstants.InfluxNamespace)]
    public class EquipmentConstraintHydraulicSingleElementRuleMapping
    {
        [DataMember]
        [ConfigurationPersistable]
        public string ModelEntityIdentifier { get; set; }

        [DataMember]
        [ConfigurationPersistable]
        public string PlantEntityMnemonic { get; set; }
    }

    /// <summary>The map view settings of a hydraulic model's results.</summary>
    [DataContract(Namespace = DataContractConstants.InfluxNamespace)]
    public class HydraulicModelMapViewConfiguration : HydraulicModelElement
    {
    }
}

namespace FendaVia.Em2s
{
    /// <summary>A reference to a scalar time series.</summary>
    public class ScalarTimeSeriesReference : EntityReference<ScalarTimeSeries>
    {
        public ScalarTimeSeriesReference()
        {
        }

        public ScalarTimeSeriesReference(bool isEmbedded)
            : base(isEmbedded)
        {
        }
    }

    /// <summary>
    /// Validation checks on entity references.
    /// </summary>
    public static class EntityReferenceValidationExtensions
    {
        /// <summary>Adds an error for each reference that points to no entity.</summary>
        public static void CheckEntityReferenceIsNotNull(this IObjectValidationContext context, EntityBase entity, params IEntityReference[] references)
        {
            ArgumentNullException.ThrowIfNull(context);
            ArgumentNullException.ThrowIfNull(references);

            foreach (var reference in references)
            {
                if (reference?.Instance == null)
                {
                    var type = reference?.EntityType.Name ?? "entity";
                    context.AddError(new ObjectValidationError(
                        ObjectValidationErrorType.Invalid,
                        $"'{entity}': the reference to a {type} is not set."));
                }
            }
        }
    }
}
