using System.Runtime.Serialization;
using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;
using FendaVia.Influx.Model.Hydraulic;
using static FendaVia.Em2s.DataContractConstants;

namespace FendaVia.Influx.Hydra.Entities
{
    /// <summary>
    ///  Subclass definition of
    /// <see cref="FendaVia.Influx.Model.Hydraulic.ModelValveControlRule:FendaVia.Influx.Model.Hydraulic.ModelValveControlRule" />
    /// to add specific properties for
    /// <see
    ///     cref="FendaVia.Influx.Entities.InfluxModelBase:FendaVia.Influx.Entities.InfluxModelBase" />
    /// -Hydra.  
    /// </summary>
    [DataContract(Name = nameof(HydraValveControlRule), Namespace = InfluxHydraNamespace)]
    [LocalizableDisplayName(typeof(HydraResources), nameof(HydraResources.HydraValveControlRule))]
    public class HydraValveControlRule : ModelValveControlRule, IDataProlongationLimit
    {
        /// <summary>
        /// Gets or sets the time series prolongation limit.
        /// </summary>
        [DataMember]
        [ConfigurationPersistable]
        [LocalizableDisplayName(typeof(HydraResources), nameof(HydraResources.DataProlongationLimit))]
        public DataProlongationLimit? ProlongationLimit { get; set; }
    }
}
