namespace FendaVia.Influx.Hydra.Project;

using System.Collections.Generic;
using System.Linq;

/// <summary>
/// What the CSV readers produce, filled reader after reader: later readers look up what earlier
/// ones added (sections for pipes, nodes for storage tanks and aliases, links for branches).
/// </summary>
public class HydraModelImport
{
    /// <summary>
    /// Gets the nodes, storage tanks included.
    /// </summary>
    public List<HydraNode> Nodes { get; } = new List<HydraNode>();

    /// <summary>
    /// Gets the links: pipes, pumps, valves and weirs.
    /// </summary>
    public List<HydraLink> Links { get; } = new List<HydraLink>();

    /// <summary>
    /// Gets the sections the pipe readers take their heights from.
    /// </summary>
    public List<HydraSection> Sections { get; } = new List<HydraSection>();

    public List<HydraCatchment> Catchments { get; } = new List<HydraCatchment>();

    public List<HydraBranch> Branches { get; } = new List<HydraBranch>();

    /// <summary>
    /// Gets the equipment read so far: the links and nodes that are equipment (pumps, valves, weirs,
    /// storage tanks), then the branches. Computed on each enumeration.
    /// </summary>
    public IEnumerable<IHydraEquipment> Equipments =>
        this.Links.OfType<IHydraEquipment>()
            .Concat(this.Nodes.OfType<IHydraEquipment>())
            .Concat(this.Branches);
}
