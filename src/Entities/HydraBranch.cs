using System.Runtime.Serialization;
using FendaVia.Em2s;
using FendaVia.Influx.Model.Hydraulic;

namespace FendaVia.Influx.Hydra.Entities
{
    /// <summary>
    /// Represents optional hydra branch information.
    /// </summary>
    [LocalizableDisplayName(typeof(HydraResources), nameof(HydraResources.HydraBranch))]
    [DataContract(Namespace = DataContractConstants.InfluxHydraNamespace)]
    public class HydraBranch : ModelBranch
    {
    }
}
