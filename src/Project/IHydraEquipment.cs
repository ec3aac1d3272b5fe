namespace FendaVia.Influx.Hydra.Project;

/// <summary>
///     Represent a hydra equipment.
/// </summary>
public interface IHydraEquipment
{
    /// <summary>
    ///     Get the equipment identifier.
    /// </summary>
    string Id { get; }
}
