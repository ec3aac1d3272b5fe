using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;
using FendaVia.Influx.Model.Hydraulic;

namespace FendaVia.Influx.Hydra.Entities
{
    /// <summary>
    /// Hydra conditional time series for variable boundary condition.
    /// </summary>
    [DataContract(Namespace = DataContractConstants.InfluxHydraNamespace)]
    [LocalizableDisplayName(typeof(HydraResources), nameof(HydraResources.TimeSeries))]

    public class HydraVariableConditionalTimeSeries
    {
        /// <summary>
        /// Gets or sets the conditional time series.
        /// </summary>
        [DataMember]
        [ConfigurationPersistable]
        [LocalizableDisplayName(typeof(HydraResources), nameof(HydraResources.ConditionGeneration))]
        public BoundaryConditionalTimeSeries? ConditionalTimeSeries { get; set; }

        /// <summary> Gets the time series collection.</summary>
        /// <value> The time series collection. </value>
        [DataMember]
        [ConfigurationPersistable]
        [LocalizableDisplayName(typeof(HydraResources), nameof(HydraResources.TimeSeries))]
        public Collection<HydraVariableBoundaryConfigurationTimeSeries> TimeSeriesCollection { get; set; } = new Collection<HydraVariableBoundaryConfigurationTimeSeries>();
    }
}
