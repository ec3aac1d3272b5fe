namespace FendaVia.Influx.Hydra.Project;

/// <summary>
///     Hydrared regulation mode.
/// </summary>
public enum HydraRegulationMode
{
    /// <summary>
    ///     No regulation.
    /// </summary>
    NoRegulation,

    /// <summary>
    ///     Elevation regulation.
    /// </summary>
    Elevation,

    /// <summary>
    ///     Discharge regulation.
    /// </summary>
    Discharge
}
