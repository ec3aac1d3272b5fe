using System.Runtime.Serialization;
using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Influx.Model.Hydraulic;
using FendaVia.Influx.Model.Hydraulic.Execution;
using static FendaVia.Em2s.DataContractConstants;

namespace FendaVia.Influx.Hydra.Entities
{
    /// <summary>
    /// Rain boundary for the Hydra model.
    /// </summary>
    [DataContract(Namespace = InfluxHydraNamespace)]
    [LocalizableDisplayName(typeof(HydraResources), nameof(HydraResources.HydraRainBoundaryConfiguration))]
    public class HydraRainBoundaryConfiguration : HydraulicModelElement
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HydraRainBoundaryConfiguration" /> class.
        /// </summary>
        public HydraRainBoundaryConfiguration()
        {
            // The reference is created up front so the RainTimeSeries getter and setter never hit
            // a null reference object.
            this.RainTimeSeriesReference = new EntityReference<SpatialTimeSeries>();
            // A scale of 1 leaves rain data unchanged; PositiveValue(false) on the property
            // restricts what values validation accepts.
            this.RainDataScale = 1;
        }

        /// <summary>
        /// Time series scale.
        /// </summary>
        [DataMember]
        [ConfigurationPersistable]
        [PositiveValue(false)]
        [LocalizableDisplayName(typeof(HydraResources), nameof(HydraResources.RainDataScale))]
        public double RainDataScale { get; set; }

        /// <summary>
        /// Gets or sets the rain time series.
        /// </summary>
        /// <value>
        /// The rain time series.
        /// </value>
        public SpatialTimeSeries RainTimeSeries
        {
            // The public property is not itself a data member; the value is serialized through the
            // private reference under the name RainTimeSeries, so renaming either breaks stored
            // configurations.
            get => this.RainTimeSeriesReference.Instance;
            set => this.RainTimeSeriesReference.Instance = value;
        }

        /// <summary>
        /// Gets the reference to the rain time series.
        /// </summary>
        /// <value>
        /// The reference to the rain time series.
        /// </value>
        [DataMember(Name = nameof(RainTimeSeries))]
        [ConfigurationPersistable]
        [LocalizableDisplayName(typeof(HydraResources), nameof(HydraResources.RainTimeSeries))]
        [StandardInfluxQuantity(StandardQuantities.RainIntensity)]
        private EntityReference<SpatialTimeSeries> RainTimeSeriesReference { get; set; }

        /// <inheritdoc />
        protected override void OnValidate(IObjectValidationContext context)
        {
            base.OnValidate(context);
            // A rain boundary without a referenced time series fails validation, since the
            // constructor only creates an empty reference.
            context.CheckEntityReferenceIsNotNull(this, this.RainTimeSeriesReference);
        }
    }
}
