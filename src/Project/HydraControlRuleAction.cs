namespace FendaVia.Influx.Hydra.Project;

/// <summary>
///     Hydrared control rule action.
/// </summary>
public enum HydraControlRuleAction
{
    /// <summary>
    ///     Unknown.
    /// </summary>
    Unknown,
    /// <summary>
    /// Unknown stays first so a default-initialised value is Unknown.
    /// </summary>
    ZFIX,
    VO,
    VF,
    QREGUL,
    ZREGUL,
    QPOMP,
    ZPOMP,
    Z0,
    DZPOMP,
    FQPOMP,
    H,
    ZS,
    DEFAUT
}
