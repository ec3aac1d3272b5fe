/*
 * Adds a serializable Hydra run mode to the base hydraulic user parameters, exposed as a data
 * member of the data contract.
 */
using System.Runtime.Serialization;
using FendaVia.Influx.Hydra.Entities;
using FendaVia.Influx.Model.Hydraulic;

namespace FendaVia.Influx.Hydra.Execution
{
    [DataContract(Namespace = "http://schemas.fendavia.com/influx/hydra/1.0.0")]
    public class HydraModelRunUserParameters : HydraulicModelRunUserParameters
    {
        [DataMember] public HydraRunMode RunMode { get; set; }
    }
}
