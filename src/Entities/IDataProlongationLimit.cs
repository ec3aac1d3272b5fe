namespace FendaVia.Influx.Hydra.Entities;

/// <summary>
///     Represent an entity with <see cref="DataProlongationLimit" />.
/// </summary>
public interface IDataProlongationLimit
{
    /// <summary>
    ///     Get or set the data prolongation limit.
    /// </summary>
    DataProlongationLimit ProlongationLimit { get; set; }
}
