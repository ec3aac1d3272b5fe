/*
 * Saves imported equipment into a stored hydraulic model by matching names. SaveEntities first
 * gives the model its new structure. Each incoming entity is then added when no equipment of that
 * model has its name, or merged into the existing one. Any existing equipment left unmatched is
 * deleted. Each add, change and delete is reported to the report service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FendaVia.Influx.Configuration;
using FendaVia.Influx.Hydra.Configuration;
using FendaVia.Influx.Hydra.Entities;
using FendaVia.Influx.Model.Hydraulic;

namespace FendaVia.Influx.Hydra.Import.Service;

public class HydraImportPersistenceService : IHydraImportPersistenceService
{
    private readonly IHydraImportReportService reportingService;

    public HydraImportPersistenceService(IHydraImportReportService reportingService)
    {
        this.reportingService = reportingService;
    }

    public void SaveEntities(IConfigurationImportContext context, Guid modelId, IEnumerable<ModelEquipment> entities,
        HydraulicModelStructure structure)
    {
        // The id must belong to a HydraModel; an unknown id or another entity type ends the save
        // before anything is written.
        var modelEntity = context.AllEntities.SingleOrDefault(e => e.Id == modelId) as HydraModel;
        if (modelEntity == null)
            throw new InvalidOperationException($"Invalid model id {modelId}");

        modelEntity.ImportModel(structure);
        context.UpdateEntity(modelEntity);

        var existingEq = context.AllEntities.OfType<ModelEquipment>()
            .Where(e => e.ModelId == modelId).ToList();

        foreach (var entity in entities)
        {
            entity.FillEmbeddedEntities(false);

            // find equipment having same name
            var eq = existingEq.SingleOrDefault(e => e.Name == entity.Name);

            if (eq == null)
            {
                context.AddEntity(entity);
                reportingService.Report(HydraImportReportMetric.AddedEquipment.ToString("g"), null);
            }
            else
            {
                // Only a merge that reports a change is saved and counted as an update.
                if (eq.UpdateModelFields(entity))
                {
                    context.UpdateEntity(eq);
                    reportingService.Report(HydraImportReportMetric.UpdatedEquipment.ToString("g"), null);
                }

                // Removing the match keeps it from being deleted below. For example, with existing
                // {A, B} and incoming {A, C}: A is merged, C is added and B is deleted.
                existingEq.Remove(eq);
            }
        }

        // all remaining existing equipment should be deleted
        foreach (var eq in existingEq)
        {
            context.DeleteEntity(eq);
            reportingService.Report(HydraImportReportMetric.DeletedEquipment.ToString("g"), null);
        }
    }
}
