using System.Collections.Generic;
using FendaVia.Influx.Configuration;
using FendaVia.Influx.Model.Hydraulic;
using System;

namespace FendaVia.Influx.Hydra.Configuration;

/// <summary>
///     Import persistence service.
/// </summary>
public interface IHydraImportPersistenceService
{
    /// <summary>
    ///     Persist a collection of entities.
    /// </summary>
    void SaveEntities(IConfigurationImportContext context, Guid modelId, IEnumerable<ModelEquipment> entities,
        HydraulicModelStructure structure);
}
