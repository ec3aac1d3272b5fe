namespace FendaVia.Influx.Hydra.Configuration;

/// <summary>
///     Hydra readers.
/// </summary>
public enum HydraReaderType
{
    /// <summary>
    ///     Equipment.
    /// </summary>
    Equipment,

    /// <summary>
    ///     Node.
    /// </summary>
    Node,

    /// <summary>
    ///     Link.
    /// </summary>
    Link,

    /// <summary>
    ///     Branch.
    /// </summary>
    Branch
}
