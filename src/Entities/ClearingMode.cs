using System.Runtime.Serialization;
using FendaVia.Em2s;

namespace FendaVia.Influx.Hydra.Entities;

/// <summary>
///     Specify the clearing mode of a valve
/// </summary>
[DataContract(Name = "ClearingMode", Namespace = Consts.DataContractNamespace)]
[LocalizableDisplayName(typeof(HydraResources), nameof(HydraResources.ValveType))]
public enum ClearingMode
{
    /// <summary>
    ///     Unknown.
    /// </summary>
    [EnumMember]
    [LocalizableEnumMemberDisplayName(typeof(HydraResources), nameof(HydraResources.Unknown))]
    Unknown,

    /// <summary>
    ///     Downwards.
    /// </summary>
    [EnumMember]
    [LocalizableEnumMemberDisplayName(typeof(HydraResources), nameof(HydraResources.Downwards))]
    DownwardClearing,

    /// <summary>
    ///     Upwards.
    /// </summary>
    [EnumMember]
    [LocalizableEnumMemberDisplayName(typeof(HydraResources), nameof(HydraResources.Upwards))]
    UpwardClearing,
}
