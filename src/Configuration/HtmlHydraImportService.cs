/*
 * Finds one Hydra model in an import context by its id, imports it from the context's working
 * directory, and saves the result. Update does this in three steps: it picks the model, runs the
 * model import service on it, then passes the imported equipment and model structure to the
 * persistence service under the model's id.
 */
using FendaVia.Influx.Configuration;
using FendaVia.Influx.Hydra.Entities;
using System;
using System.Linq;

namespace FendaVia.Influx.Hydra.Configuration;

public class HtmlHydraImportService : IHtmlHydraImportService
{
    private readonly IHydraModelImportService modelImportService;
    private readonly IHydraImportPersistenceService persistenceService;
    private readonly IHydraCsvReaderProvider readerProvider;
    private readonly IHydraCsvReaderProviderMagesV1 readerProviderMagesV1;

    public HtmlHydraImportService(
        IHydraModelImportService modelImportService,
        IHydraImportPersistenceService persistenceService,
        IHydraCsvReaderProvider readerProvider,
        IHydraCsvReaderProviderMagesV1 readerProviderMagesV1)
    {
        this.modelImportService = modelImportService;
        this.persistenceService = persistenceService;
        this.readerProvider = readerProvider;
        this.readerProviderMagesV1 = readerProviderMagesV1;
    }

    public void Update(IConfigurationImportContext context, Guid entityTargetId)
    {
        // Single throws if no HydraModel in the context has this id, or if more than one does.
        HydraModel modelToImport = context.AllEntities.OfType<HydraModel>().Single(e => e.Id == entityTargetId);

        HydraModelImportContext modelImportContext = new HydraModelImportContext(modelToImport, context.WorkingDirectory);
        HydraModelImportResult modelImportResult = this.modelImportService.Import(modelImportContext);

        this.persistenceService.SaveEntities(context, modelToImport.Id, modelImportResult.Equipments, modelImportResult.ModelStructure);
    }
}
