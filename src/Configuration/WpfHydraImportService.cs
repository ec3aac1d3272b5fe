/*
 * Connects the Hydra import pipeline to IConfigurationImport, supporting only updates of an
 * existing Hydra model. Update builds an import context from the target model and the working
 * directory, runs the model import, and saves the resulting equipments and model structure. It
 * then exports the accumulated report to the context and writes it to the trace. The parameterless
 * constructor passes one report service instance to both CSV reader providers, the import service
 * and the persistence service, so every stage records into the same report.
 */
using FendaVia.Influx.Configuration;

using System.Diagnostics;
using System.Linq;
using FendaVia.Em2s;
using FendaVia.Influx.Hydra.Entities;
using FendaVia.Influx.Hydra.Project;
using FendaVia.Influx.Hydra.Configuration.Export;
using FendaVia.Influx.Hydra.Import.Service;
using System;
using System.Diagnostics.CodeAnalysis;
using FendaVia.Influx.Configuration.Export;
namespace FendaVia.Influx.Hydra.Configuration
{
    public class WpfHydraImportService : IConfigurationImport
    {
        /// <summary>
        /// The trace source.
        /// </summary>
        private static readonly TraceSource Trace = Consts.CreateTraceSource();

        /// <summary>
        /// The Hydra model import service.
        /// </summary>
        private readonly IHydraModelImportService modelImportService;

        /// <summary>
        /// Hydra import configuration handler service.
        /// </summary>
        private readonly IHydraImportPersistenceService persistenceService;

        private readonly IHydraImportReportService reportingService;
        private readonly IHydraNormalizationService normalizationService;

        public WpfHydraImportService()
        {
            // This is created first because every service built below takes this same instance.
            this.reportingService = new HydraImportReportService();
            normalizationService = new HydraNormalizationService();

            var readerProvider = new HydraCsvReaderProvider(this.reportingService, this.normalizationService);
            var readerProviderMagesV1 = new HydraCsvReaderProviderMagesV1(this.reportingService, this.normalizationService);

            this.modelImportService = new HydraImportService(this.reportingService, readerProvider, readerProviderMagesV1);
            this.persistenceService = new HydraImportPersistenceService(this.reportingService);
        }

        public WpfHydraImportService(
            IHydraModelImportService modelImportService,
            IHydraImportPersistenceService persistenceService,
            IHydraImportReportService reportingService,
            IHydraNormalizationService normalizationService)
        {
            this.modelImportService = modelImportService;
            this.persistenceService = persistenceService;
            this.reportingService = reportingService;
            this.normalizationService = new HydraNormalizationService();
        }

        public void Import(IConfigurationImportContext context, byte[] fileContent)
        {
            // Only updating an existing model is supported, so this import path always throws.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Update the Hydra model located on the file system.
        /// </summary>
        /// <param name="context">Import context.</param>
        /// <param name="entityTargetId">Hydra model to update.</param>
        /// <param name="fileContent">Unused.</param>
        public void Update(IConfigurationImportContext context, Guid entityTargetId, byte[] fileContent)
        {
            // Single throws unless exactly one HydraModel in the context has the target id.
            var importContext = new HydraModelImportContext
            (
                context.AllEntities.OfType<HydraModel>().Single(e => e.Id == entityTargetId),
                context.WorkingDirectory
            );

            // Import data
            var importResult = this.modelImportService.Import(importContext);

            // Persistence
            this.persistenceService.SaveEntities(context, entityTargetId, importResult.Equipments, importResult.ModelStructure);

            // Reporting
            var exportReport = this.reportingService.ExportReport();
            // With the parameterless constructor, the report service keeps its entries between
            // calls, so each report also contains the entries from earlier Update calls on this
            // instance.
            context.ReportMessage(exportReport);

            // The same text is also written to the trace source at information level.
            Trace.TraceInformation(exportReport);
        }
    }
}
