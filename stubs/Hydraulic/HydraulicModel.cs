// Stand-in for the host platform (not the real host): the generic hydraulic model entity, its
// result options, initial-condition inputs, control-rule periods and user run parameters.
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Influx.Entities;
using FendaVia.Influx.Package.Configuration;
using FendaVia.Influx.Spatial;

namespace FendaVia.Influx.Model.Hydraulic
{
    /// <summary>
    /// A hydraulic model: its network (<see cref="ModelStructure"/>, set by an import), the
    /// projection of its coordinates, the series its results are saved to and the options of a run.
    /// Each model type (e.g. Hydra) derives from it.
    /// </summary>
    [DataContract(Namespace = DataContractConstants.InfluxNamespace)]
    public abstract class HydraulicModel : InfluxModelBase
    {
        protected HydraulicModel()
        {
            ExternalModelIds = new Collection<string>();
            SaveOptions = new HydraulicModelSaveOptions();
            LevelTimeSeriesReference = new EntityReference<KeyValueTableTimeSeries>(true);
            FlowTimeSeriesReference = new EntityReference<KeyValueTableTimeSeries>(true);
            SpeedTimeSeriesReference = new EntityReference<KeyValueTableTimeSeries>(true);
            VolumeTimeSeriesReference = new EntityReference<KeyValueTableTimeSeries>(true);
            LevelPercentageTimeSeriesReference = new EntityReference<KeyValueTableTimeSeries>(true);
            VolumePercentageTimeSeriesReference = new EntityReference<KeyValueTableTimeSeries>(true);
        }

        /// <summary>Gets whether a run of the model needs inputs the host must have before it starts.</summary>
        public abstract bool RequiresInput { get; }

        /// <summary>
        /// Gets whether the host merges consecutive control-rule periods of equal value before it
        /// hands them to the model.
        /// </summary>
        public virtual bool ReduceControlRulesIntervals => false;

        /// <summary>Gets or sets the projection system of the model's coordinates.</summary>
        [DataMember]
        [ConfigurationPersistable]
        public ProjectionSystem Projection { get; set; }

        /// <summary>
        /// Gets or sets the ids (in the model's files) of the equipment an import keeps; empty keeps all.
        /// </summary>
        [DataMember]
        [ConfigurationPersistable]
        public Collection<string> ExternalModelIds { get; set; }

        /// <summary>Gets the network of the model, or null before the first import.</summary>
        [DataMember]
        public HydraulicModelStructure ModelStructure { get; private set; }

        [DataMember]
        [ConfigurationPersistable]
        public HydraulicModelSaveOptions SaveOptions { get; set; }

        public KeyValueTableTimeSeries LevelTimeSeries
        {
            get => LevelTimeSeriesReference.Instance;
            set => LevelTimeSeriesReference.Instance = value;
        }

        public KeyValueTableTimeSeries FlowTimeSeries
        {
            get => FlowTimeSeriesReference.Instance;
            set => FlowTimeSeriesReference.Instance = value;
        }

        public KeyValueTableTimeSeries SpeedTimeSeries
        {
            get => SpeedTimeSeriesReference.Instance;
            set => SpeedTimeSeriesReference.Instance = value;
        }

        public KeyValueTableTimeSeries VolumeTimeSeries
        {
            get => VolumeTimeSeriesReference.Instance;
            set => VolumeTimeSeriesReference.Instance = value;
        }

        public KeyValueTableTimeSeries LevelPercentageTimeSeries
        {
            get => LevelPercentageTimeSeriesReference.Instance;
            set => LevelPercentageTimeSeriesReference.Instance = value;
        }

        public KeyValueTableTimeSeries VolumePercentageTimeSeries
        {
            get => VolumePercentageTimeSeriesReference.Instance;
            set => VolumePercentageTimeSeriesReference.Instance = value;
        }

        /// <summary>Durations of the runs' steps, recorded by the host (computed series).</summary>
        public ScalarTimeSeries PerformanceSetupInputsTimeSeries { get; set; }

        public ScalarTimeSeries PerformanceExecuteModelTimeSeries { get; set; }

        public ScalarTimeSeries PerformanceReadResultsTimeSeries { get; set; }

        public ScalarTimeSeries PerformanceSaveResultsTimeSeries { get; set; }

        [DataMember(Name = nameof(LevelTimeSeries))]
        [ConfigurationPersistable]
        protected EntityReference<KeyValueTableTimeSeries> LevelTimeSeriesReference { get; set; }

        [DataMember(Name = nameof(FlowTimeSeries))]
        [ConfigurationPersistable]
        protected EntityReference<KeyValueTableTimeSeries> FlowTimeSeriesReference { get; set; }

        [DataMember(Name = nameof(SpeedTimeSeries))]
        [ConfigurationPersistable]
        protected EntityReference<KeyValueTableTimeSeries> SpeedTimeSeriesReference { get; set; }

        [DataMember(Name = nameof(VolumeTimeSeries))]
        [ConfigurationPersistable]
        protected EntityReference<KeyValueTableTimeSeries> VolumeTimeSeriesReference { get; set; }

        [DataMember(Name = nameof(LevelPercentageTimeSeries))]
        [ConfigurationPersistable]
        protected EntityReference<KeyValueTableTimeSeries> LevelPercentageTimeSeriesReference { get; set; }

        [DataMember(Name = nameof(VolumePercentageTimeSeries))]
        [ConfigurationPersistable]
        protected EntityReference<KeyValueTableTimeSeries> VolumePercentageTimeSeriesReference { get; set; }

        /// <summary>Replaces the network of the model with an imported one.</summary>
        public void ImportModel(HydraulicModelStructure structure)
        {
            ModelStructure = structure ?? throw new ArgumentNullException(nameof(structure));
        }

        /// <summary>
        /// Synchronizes the model with its source when the host asks the asset providers to; the
        /// base model has no source and changes nothing.
        /// </summary>
        public virtual Task<AssetProviderSynchronizationResult> SynchronizeAsync(AssetConnectorContext context)
        {
            return Task.FromResult(AssetProviderSynchronizationResultBuilder.Create().Build());
        }
    }

    /// <summary>Which results a run of the model saves.</summary>
    [DataContract(Namespace = DataContractConstants.InfluxNamespace)]
    public class HydraulicModelSaveOptions
    {
        public HydraulicModelSaveOptions()
        {
            ModelResultOption = new ModelResultOption();
        }

        [DataMember]
        [ConfigurationPersistable]
        public ModelResultOption ModelResultOption { get; set; }
    }

    /// <summary>The kinds of results saved to the model's result series.</summary>
    [DataContract(Namespace = DataContractConstants.InfluxNamespace)]
    public class ModelResultOption
    {
        [DataMember]
        [ConfigurationPersistable]
        public bool SaveVolumeResults { get; set; } = true;
    }

    /// <summary>
    /// An initial condition read from model inputs: its value is only used when it is not older
    /// than <see cref="MaxAgeing"/> at the start of the run.
    /// </summary>
    [DataContract(Namespace = DataContractConstants.InfluxNamespace)]
    public class InitialConditionInput : ModelMixedInputDouble
    {
        [DataMember]
        [ConfigurationPersistable]
        public TimeSpan MaxAgeing { get; set; } = TimeSpan.FromHours(1);
    }

    /// <summary>
    /// Reads the values of a control rule's forcing rule over a period; each model type registers one.
    /// </summary>
    public interface IModelControlRuleConverter
    {
        IList<DataSample<double>> GetDataSamples(DateTime start, DateTime end, ModelControlRuleBase controlRule, ModelForcingRuleBase forcingRuleInput);
    }

    /// <summary>What a control-rule period sets on its link.</summary>
    public enum ControlRuleType
    {
        Unknown = 0,
        Position,
        Discharge,
        Elevation,
        State,
        FlowLimit,
    }

    /// <summary>
    /// A period during which a control rule sets a value on a link of the model. A period built
    /// from a control-rule entity carries its id (<see cref="ControlRuleId"/>); an external one
    /// (e.g. set by an operator) has none.
    /// </summary>
    public class ControlRuleBase
    {
        public ControlRuleBase()
        {
        }

        public ControlRuleBase(string linkId, ControlRuleType type, DateTime startTime, DateTime endTime, double value, Guid? controlRuleId = null)
        {
            LinkId = linkId;
            Type = type;
            StartTime = startTime;
            EndTime = endTime;
            Value = value;
            ControlRuleId = controlRuleId;
        }

        /// <summary>Gets or sets the id of the link in the model structure.</summary>
        public string LinkId { get; set; }

        public ControlRuleType Type { get; set; }

        public DateTime StartTime { get; set; }

        public DateTime EndTime { get; set; }

        public double Value { get; set; }

        /// <summary>Gets or sets the id of the control-rule entity the period comes from, if any.</summary>
        public Guid? ControlRuleId { get; set; }

        /// <summary>True when the period does not come from a control-rule entity.</summary>
        public bool IsExternal() => ControlRuleId == null;

        public override string ToString() => $"{Type} {LinkId} [{StartTime:O}, {EndTime:O}] = {Value}";
    }

    /// <summary>
    /// What a user sets when asking for a run; each model type derives its own.
    /// </summary>
    [DataContract(Namespace = DataContractConstants.InfluxNamespace)]
    public class HydraulicModelRunUserParameters
    {
    }
}
