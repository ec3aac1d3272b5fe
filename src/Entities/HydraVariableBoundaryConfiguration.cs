using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;
using FendaVia.Influx.Entities;
using FendaVia.Influx.Model.Hydraulic;
using static FendaVia.Em2s.DataContractConstants;

namespace FendaVia.Influx.Hydra.Entities
{
    /// <summary>
    /// Variable boundary for the Hydra model.
    /// </summary>
    [DataContract(Namespace = InfluxHydraNamespace)]
    [LocalizableDisplayName(typeof(HydraResources), nameof(HydraResources.HydraVariableBoundaryConfiguration))]
    public class HydraVariableBoundaryConfiguration : HydraulicModelElement, IDataProlongationLimit
    {
        /// <summary>
        /// Gets or sets the hydra variable time series condition.
        /// </summary>
        [DataMember]
        [ConfigurationPersistable]
        [LocalizableDisplayName(typeof(HydraResources), nameof(HydraResources.TimeSeries))]
        public HydraVariableConditionalTimeSeries? HydraVariableTimeSeries { get; set; }

        /// <summary>
        /// Gets or sets the time series prolongation limit.
        /// </summary>
        [DataMember]
        [ConfigurationPersistable]
        [LocalizableDisplayName(typeof(HydraResources), nameof(HydraResources.DataProlongationLimit))]
        public DataProlongationLimit? ProlongationLimit { get; set; }
    }
}
