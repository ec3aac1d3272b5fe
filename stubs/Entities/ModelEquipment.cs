// Stand-in for the host platform (not the real host): the entities that belong to a hydraulic
// model (model elements, equipment: pumps, valves, weirs, storage tanks, branches).
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Influx.Entities;

namespace FendaVia.Influx.Model.Hydraulic
{
    /// <summary>
    /// An entity that belongs to a hydraulic model (its <see cref="EntityBase.Parent"/>).
    /// </summary>
    [DataContract(Namespace = DataContractConstants.InfluxNamespace)]
    public abstract class HydraulicModelElement : InfluxEntityBase
    {
        /// <summary>Gets or sets the id of the model the element belongs to.</summary>
        [DataMember]
        public Guid ModelId
        {
            get => ParentId ?? Guid.Empty;
            set => ParentId = value == Guid.Empty ? null : value;
        }

        /// <summary>Gets the model the element belongs to.</summary>
        /// <exception cref="InvalidOperationException">The element is not attached to a hydraulic model.</exception>
        public HydraulicModel GetModel()
        {
            return Parent as HydraulicModel
                   ?? throw new InvalidOperationException($"'{this}' is not attached to a hydraulic model.");
        }
    }

    /// <summary>
    /// An equipment of a hydraulic model, matched to the model's element by <see cref="ExternalId"/>.
    /// </summary>
    [DataContract(Namespace = DataContractConstants.InfluxNamespace)]
    public abstract class ModelEquipment : HydraulicModelElement
    {
        /// <summary>Gets or sets the id of the equipment in the model's own files.</summary>
        [DataMember]
        [ConfigurationPersistable]
        public string ExternalId { get; set; }

        /// <summary>
        /// Copies the model fields of <paramref name="entity"/> (an equipment of the same kind read
        /// by a new import) into this one; returns true when a field changed.
        /// </summary>
        public virtual bool UpdateModelFields(ModelEquipment entity)
        {
            ArgumentNullException.ThrowIfNull(entity);

            var changed = false;
            if (ExternalId != entity.ExternalId)
            {
                ExternalId = entity.ExternalId;
                changed = true;
            }

            if (entity.ParentId.HasValue && ParentId != entity.ParentId)
            {
                if (entity.Parent != null)
                {
                    Parent = entity.Parent;
                }
                else
                {
                    ParentId = entity.ParentId;
                }

                changed = true;
            }

            return changed;
        }

        /// <summary>Sets <paramref name="field"/> to <paramref name="value"/> and tells whether it changed.</summary>
        protected static bool Update<T>(ref T field, T value)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }

            field = value;
            return true;
        }
    }

    /// <summary>A pump of a hydraulic model.</summary>
    [DataContract(Namespace = DataContractConstants.InfluxNamespace)]
    public class ModelPump : ModelEquipment
    {
    }

    /// <summary>A weir of a hydraulic model.</summary>
    [DataContract(Namespace = DataContractConstants.InfluxNamespace)]
    public class ModelWeir : ModelEquipment
    {
    }

    /// <summary>A valve (gate) of a hydraulic model, with its opening geometry.</summary>
    [DataContract(Namespace = DataContractConstants.InfluxNamespace)]
    public class ModelValve : ModelEquipment
    {
        private double? height;
        private double? width;
        private double? roof;
        private double? invert;

        /// <summary>Gets or sets the opening height.</summary>
        [DataMember]
        [ConfigurationPersistable]
        public double? Height { get => height; set => height = value; }

        /// <summary>Gets or sets the opening width.</summary>
        [DataMember]
        [ConfigurationPersistable]
        public double? Width { get => width; set => width = value; }

        /// <summary>Gets or sets the elevation of the top of the opening.</summary>
        [DataMember]
        [ConfigurationPersistable]
        public double? Roof { get => roof; set => roof = value; }

        /// <summary>Gets or sets the elevation of the bottom of the opening.</summary>
        [DataMember]
        [ConfigurationPersistable]
        public double? Invert { get => invert; set => invert = value; }

        public override bool UpdateModelFields(ModelEquipment entity)
        {
            var changed = base.UpdateModelFields(entity);
            if (entity is ModelValve valve)
            {
                changed |= Update(ref height, valve.Height);
                changed |= Update(ref width, valve.Width);
                changed |= Update(ref roof, valve.Roof);
                changed |= Update(ref invert, valve.Invert);
            }

            return changed;
        }
    }

    /// <summary>A storage tank of a hydraulic model, with its elevations and capacity.</summary>
    [DataContract(Namespace = DataContractConstants.InfluxNamespace)]
    public class ModelStorageTank : ModelEquipment
    {
        private double? invertElevation;
        private double? groundElevation;
        private double? roofElevation;
        private double? maxVolume;

        [DataMember]
        [ConfigurationPersistable]
        public double? InvertElevation { get => invertElevation; set => invertElevation = value; }

        [DataMember]
        [ConfigurationPersistable]
        public double? GroundElevation { get => groundElevation; set => groundElevation = value; }

        [DataMember]
        [ConfigurationPersistable]
        public double? RoofElevation { get => roofElevation; set => roofElevation = value; }

        [DataMember]
        [ConfigurationPersistable]
        public double? MaxVolume { get => maxVolume; set => maxVolume = value; }

        public override bool UpdateModelFields(ModelEquipment entity)
        {
            var changed = base.UpdateModelFields(entity);
            if (entity is ModelStorageTank tank)
            {
                changed |= Update(ref invertElevation, tank.InvertElevation);
                changed |= Update(ref groundElevation, tank.GroundElevation);
                changed |= Update(ref roofElevation, tank.RoofElevation);
                changed |= Update(ref maxVolume, tank.MaxVolume);
            }

            return changed;
        }
    }

    /// <summary>
    /// A branch of a hydraulic model: a set of links (<see cref="LinksConfiguration"/>) with its
    /// equipment, annotations and result series.
    /// </summary>
    [DataContract(Namespace = DataContractConstants.InfluxNamespace)]
    public class ModelBranch : ModelEquipment
    {
        private double? maximumStorageVolume;

        public ModelBranch()
        {
            LinksConfiguration = new Collection<string>();
            Equipments = new Collection<ModelBranchEquipment>();
            Annotations = new Collection<ModelBranchAnnotation>();
            LevelTimeSeriesReference = new EntityReference<ScalarTimeSeries>(true) { Instance = new ScalarTimeSeries() };
            FlowTimeSeriesReference = new EntityReference<ScalarTimeSeries>(true) { Instance = new ScalarTimeSeries() };
            SpeedTimeSeriesReference = new EntityReference<ScalarTimeSeries>(true) { Instance = new ScalarTimeSeries() };
        }

        /// <summary>Gets or sets the ids of the links of the branch.</summary>
        [DataMember]
        [ConfigurationPersistable]
        public Collection<string> LinksConfiguration { get; set; }

        /// <summary>Gets or sets the storage volume of the branch (the sum of its links' volumes).</summary>
        [DataMember]
        [ConfigurationPersistable]
        public double? MaximumStorageVolume { get => maximumStorageVolume; set => maximumStorageVolume = value; }

        /// <summary>Gets or sets the equipment placed on the branch.</summary>
        [DataMember]
        [ConfigurationPersistable]
        public Collection<ModelBranchEquipment> Equipments { get; set; }

        /// <summary>Gets or sets the annotations of the branch.</summary>
        [DataMember]
        [ConfigurationPersistable]
        public Collection<ModelBranchAnnotation> Annotations { get; set; }

        public ScalarTimeSeries LevelTimeSeries
        {
            get => LevelTimeSeriesReference.Instance;
            set => LevelTimeSeriesReference.Instance = value;
        }

        public ScalarTimeSeries FlowTimeSeries
        {
            get => FlowTimeSeriesReference.Instance;
            set => FlowTimeSeriesReference.Instance = value;
        }

        public ScalarTimeSeries SpeedTimeSeries
        {
            get => SpeedTimeSeriesReference.Instance;
            set => SpeedTimeSeriesReference.Instance = value;
        }

        [DataMember(Name = nameof(LevelTimeSeries))]
        [ConfigurationPersistable]
        [StandardInfluxQuantity(StandardQuantities.WaterLevel)]
        private EntityReference<ScalarTimeSeries> LevelTimeSeriesReference { get; set; }

        [DataMember(Name = nameof(FlowTimeSeries))]
        [ConfigurationPersistable]
        [StandardInfluxQuantity(StandardQuantities.Flow)]
        private EntityReference<ScalarTimeSeries> FlowTimeSeriesReference { get; set; }

        [DataMember(Name = nameof(SpeedTimeSeries))]
        [ConfigurationPersistable]
        [StandardInfluxQuantity(StandardQuantities.OpenChannelFlowForCinematicVelocity)]
        private EntityReference<ScalarTimeSeries> SpeedTimeSeriesReference { get; set; }

        public override bool UpdateModelFields(ModelEquipment entity)
        {
            var changed = base.UpdateModelFields(entity);
            if (entity is ModelBranch branch)
            {
                var links = branch.LinksConfiguration ?? new Collection<string>();
                if (LinksConfiguration == null || !LinksConfiguration.SequenceEqual(links))
                {
                    LinksConfiguration = new Collection<string>(links.ToList());
                    changed = true;
                }

                changed |= Update(ref maximumStorageVolume, branch.MaximumStorageVolume);
            }

            return changed;
        }
    }

    /// <summary>An equipment placed on a branch.</summary>
    [DataContract(Namespace = DataContractConstants.InfluxNamespace)]
    public class ModelBranchEquipment
    {
        [DataMember]
        [ConfigurationPersistable]
        public ModelEquipment Equipment { get; set; }
    }

    /// <summary>A free text note on a branch.</summary>
    [DataContract(Namespace = DataContractConstants.InfluxNamespace)]
    public class ModelBranchAnnotation
    {
        [DataMember]
        [ConfigurationPersistable]
        public string Text { get; set; }
    }
}
