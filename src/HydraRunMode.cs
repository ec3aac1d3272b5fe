using System.Runtime.Serialization;
using FendaVia.Em2s;

namespace FendaVia.Influx.Hydra;

/// <summary>
///     Hydrared run mode.
/// </summary>
[DataContract(Namespace = Consts.DataContractNamespace)]
[LocalizableDisplayName(typeof(HydraResources), nameof(HydraResources.HydraRunMode))]
public enum HydraRunMode
{
    /// <summary>
    ///     Network Mode.
    /// </summary>
    [EnumMember]
    Network,

    /// <summary>
    ///     Complex Mode.
    /// </summary>
    [EnumMember]
    Complex
}
