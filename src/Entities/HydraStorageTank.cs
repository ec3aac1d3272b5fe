/*
 * A storage tank element of the Hydra model with its own display name and data contract.
 */
using FendaVia.Em2s;
using FendaVia.Influx.Model.Hydraulic;
using System.Runtime.Serialization;

namespace FendaVia.Influx.Hydra.Entities;

[LocalizableDisplayName(typeof(HydraResources), nameof(HydraResources.HydraStorageTank))]
[DataContract(Namespace = Consts.DataContractNamespace)]
public class HydraStorageTank : ModelStorageTank
{
}
