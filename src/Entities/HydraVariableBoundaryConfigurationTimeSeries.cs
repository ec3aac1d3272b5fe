using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;
using FendaVia.Influx.Entities;
using FendaVia.Influx.Model.Hydraulic;
using static FendaVia.Em2s.DataContractConstants;

namespace FendaVia.Influx.Hydra.Entities
{
    /// <summary>Hydra BV Variable TimeSeries condition</summary>
    [DataContract(Namespace = InfluxHydraNamespace)]
    [LocalizableDisplayName(typeof(HydraResources), nameof(HydraResources.TimeSeries))]
    public class HydraVariableBoundaryConfigurationTimeSeries : ModelMixedInputDouble
    {
        /// <summary>
        /// Gets or sets the variable identifier.
        /// </summary>
        /// <value>
        /// The variable identifier.
        /// </value>
        [DataMember]
        [ConfigurationPersistable]
        [LocalizableDisplayName(typeof(HydraResources), nameof(HydraResources.VariableId))]
        [Required]
        public string? VariableId { get; set; }

        /// <summary>
        /// Gets or sets the subModel that computes the variable.
        /// </summary>
        /// <value>
        /// The sub model.
        /// </value>
        [DataMember]
        [ConfigurationPersistable]
        [LocalizableDisplayName(typeof(HydraResources), nameof(HydraResources.SubModel))]
        [Required]
        public string? SubModel { get; set; }
    }
}
