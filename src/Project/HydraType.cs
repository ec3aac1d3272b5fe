namespace FendaVia.Influx.Hydra.Project;

/// <summary>
///     Hydrared result data type.
/// </summary>
public enum HydraType
{
    /// <summary>
    ///     Unknown.
    /// </summary>
    Unknown,
    /// <summary>
    /// Unknown stays first so default(HydraType) is Unknown; inserting members shifts later numeric
    /// values.
    /// </summary>
    BRN,
    BV,
    CI,
    CLAV,
    CLBO,
    CLQT,
    CLZT,
    DE,
    DL,
    HY,
    QD,
    QMK,
    QMV,
    QMP,
    QMTR,
    QMS,
    RACC,
    RGB,
    MRKB,
    MRKP,
    NOD,
    OV,
    PF,
    PO,
    RG,
    VA
}
