namespace FendaVia.Influx.Hydra.Configuration;

using System.Collections.Generic;
using FendaVia.Influx.Model.Hydraulic;

/// <summary>
/// What an import produced: the model equipment entities and the hydraulic structure (nodes, links,
/// catchments).
/// </summary>
public class HydraModelImportResult
{
    public HydraModelImportResult(IEnumerable<ModelEquipment> equipments, HydraulicModelStructure structure)
    {
        this.Equipments = equipments;
        this.ModelStructure = structure;
    }

    public IEnumerable<ModelEquipment> Equipments { get; }

    public HydraulicModelStructure ModelStructure { get; }
}
