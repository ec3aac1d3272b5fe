namespace FendaVia.Influx.Hydra.Configuration;

/// <summary>
///     Hydra readers.
/// </summary>
public enum HydraReaderTypeMagesV1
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
