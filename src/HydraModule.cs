/*
 * Connects HydraModel support to the host application in each lifecycle phase. OnInitialize
 * registers the configurator parts: this assembly's entities, the form and tree builders and the
 * branch auto-configurator. It also loads the "Hydra" configuration section into HydraEnvironment.
 * Initialize registers the WPF import service. The two Setup overloads map service interfaces to
 * implementations, one for execution and one for configuration. Starting resolves the run service
 * from that registration and gives it to the hydraulic run-service factory, keyed by HydraModel.
 * Started adds a system hierarchy extender and three configuration export definitions.
 */
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Lordetro.Em2s.Application.BuildingBlocks.Modularity;
using Lordetro.Em2s.Application.Configurator;
using FendaVia.Em2s;
using FendaVia.Em2s.Execution;
using FendaVia.Influx.Configuration.Export;
using FendaVia.Influx.Hierarchies;
using FendaVia.Influx.Hydra.Configuration;
using FendaVia.Influx.Hydra.Configuration.Export;
using FendaVia.Influx.Hydra.Entities;
using FendaVia.Influx.Hydra.Execution;
using FendaVia.Influx.Hydra.Import.Service;
using FendaVia.Influx.Hydra.Project;
using FendaVia.Influx.Hydra.Project.Input;
using FendaVia.Influx.Hydra.Project.Input.InitialConditions;
using FendaVia.Influx.Hydra.Project.Input.Rain.Spatial;
using FendaVia.Influx.Model.Hydraulic;
using FendaVia.Influx.Model.Hydraulic.Execution;
using FendaVia.Influx.Module;

namespace FendaVia.Influx.Hydra
{
    /// <summary>
    /// Module Hydra.
    /// </summary>
    [ExcludeFromCodeCoverage]
    [ModuleDependency(typeof(InfluxCoreModule))]
    [ModuleDependency(typeof(HydraulicModule))]
    public class HydraModule : InfluxModule
    {
        /// <summary>
        /// A single trace source is shared by the module's types. It is internal and static, so
        /// code elsewhere in the assembly can log through it without holding a module instance.
        /// </summary>
        internal static readonly TraceSource HydraTraceSource = Consts.CreateTraceSource();

        /// <inheritdoc/>
        public override void Initialize(EntityApplicationModuleInitializationContext context)
        {
            // The base implementation runs first, so InfluxModule's own initialization happens
            // before the Hydra import service is registered.
            base.Initialize(context);

            // This is a static extension call, so the import service is registered under the
            // "Hydra" key without going through the context parameter.
            EntityApplicationModuleInitializationContextExtension.RegisterImportService<WpfHydraImportService>("Hydra");
        }

        /// <inheritdoc/>
        public override void Setup(ExecutionApplicationModuleSetup setup)
        {
            // The execution-side registrations follow the base setup. They cover the remote
            // executable plus every writer, converter, reader and builder used to prepare and run
            // a model.
            base.Setup(setup);

            // Execution
            setup.RegisterEntityStoreService<IHydraExecutable, RemoteHydraExecutable>();

            // Project
            setup.RegisterEntityStoreService<IHydraConfigInputWriter, HydraConfigInputWriter>();
            // The rain input writer factory is registered next to both rain writers, the standard
            // and the spatial one, so all three can be resolved from the entity store.
            setup.RegisterEntityStoreService<IRainInputWriterFactory, RainInputWriterFactory>();
            setup.RegisterEntityStoreService<IHydraStandardRainWriter, HydraStandardRainWriter>();
            setup.RegisterEntityStoreService<IHydraSpatialRainWriter, HydraSpatialRainWriter>();
            setup.RegisterEntityStoreService<IHydraLevelBoundaryConditionWriter, HydraLevelBoundaryConditionWriter>();
            setup.RegisterEntityStoreService<IHydraLevelBoundaryConditionInputWriter, HydraLevelBoundaryConditionInputWriter>();
            // Flow boundary writers come in two sets, the MagesV1 ones and the unversioned ones.
            // Each set has its own interfaces, so both implementations stay resolvable side by
            // side.
            setup.RegisterEntityStoreService<IHydraFlowBoundaryConditionWriterMagesV1, HydraFlowBoundaryConditionWriterMagesV1>();
            setup.RegisterEntityStoreService<IHydraFlowBoundaryConditionInputWriterMagesV1, HydraFlowBoundaryConditionInputWriterMagesV1>();
            setup.RegisterEntityStoreService<IHydraFlowBoundaryConditionWriter, HydraFlowBoundaryConditionWriter>();
            setup.RegisterEntityStoreService<IHydraFlowBoundaryConditionInputWriter, HydraFlowBoundaryConditionInputWriter>();
            // The generic boundary-condition writers and the conditions builder are registered
            // separately from the level and flow writers above.
            setup.RegisterEntityStoreService<IHydraBoundaryConditionWriter, HydraBoundaryConditionWriter>();
            setup.RegisterEntityStoreService<IHydraBoundaryConditionInputWriter, HydraBoundaryConditionInputWriter>();
            setup.RegisterEntityStoreService<IHydraBoundariesConditionsBuilder, HydraBoundariesConditionsBuilder>();
            setup.RegisterEntityStoreService<IHydraControlRuleConverter, HydraControlRuleConverter>();
            setup.RegisterEntityStoreService<IHydraStringControlRuleInputWriter, HydraStringControlRuleInputWriter>();
            setup.RegisterEntityStoreService<IHydraTimeControlRuleInputWriter, HydraTimeControlRuleInputWriter>();
            setup.RegisterEntityStoreService<IHydraStringControlRuleConverter, HydraStringControlRuleConverter>();
            setup.RegisterEntityStoreService<IHydraTimeControlRuleConverter, HydraTimeControlRuleConverter>();
            setup.RegisterEntityStoreService<IHydraDryWeatherInflowInputWriter, HydraDryWeatherInflowInputWriter>();
            setup.RegisterEntityStoreService<IHydraDryWeatherInflowWriter, HydraDryWeatherInflowWriter>();
            setup.RegisterEntityStoreService<IHydraDryWeatherInflowConverter, HydraDryWeatherInflowConverter>();
            setup.RegisterEntityStoreService<IHydraReroutingInputWriter, HydraReroutingInputWriter>();
            setup.RegisterEntityStoreService<IHydraReroutingWriter, HydraReroutingWriter>();
            setup.RegisterEntityStoreService<IHydraInputsCloner, HydraInputsCloner>();
            setup.RegisterEntityStoreService<IHydraInputWriterService, HydraInputWriterService>();
            // The result reader, normalization and result converter services are registered
            // together. IHydraNormalizationService is also registered in the configuration Setup,
            // so each setup holds its own mapping.
            setup.RegisterEntityStoreService<IHydraResultReaderService, HydraResultReaderService>();
            setup.RegisterEntityStoreService<IHydraNormalizationService, HydraNormalizationService>();
            setup.RegisterEntityStoreService<IHydraResultConverterService, HydraResultConverterService>();
            setup.RegisterEntityStoreService<IHydraStorageTankInitInputWriter, HydraStorageTankInitInputWriter>();
            setup.RegisterEntityStoreService<IHydraStorageTankInitWriter, HydraStorageTankInitWriter>();
            // This is the run service that Starting later resolves and hands to the hydraulic
            // factory. Removing it here breaks that lookup.
            setup.RegisterEntityStoreService<IHydraModelRunService, HydraModelRunService>();
            setup.RegisterEntityStoreService<IHydraReroutingBuilder, HydraReroutingBuilder>();
            // A shared interface, IModelControlRuleConverter, is mapped to the Hydra converter.
            // Code that asks for that interface through this store therefore gets
            // HydraModelControlRuleConverter.
            setup.RegisterEntityStoreService<IModelControlRuleConverter, HydraModelControlRuleConverter>();
        }

        /// <inheritdoc/>
        public override void Setup(FendaVia.Em2s.Configuration.ConfigurationApplicationModuleSetup setup)
        {
            // The configuration-side registrations cover normalization, import, persistence, CSV
            // reading and HTML import, plus a validator for valve equipment constraints.
            base.Setup(setup);

            // Services de normalisation.
            setup.RegisterService<IHydraNormalizationService, HydraNormalizationService>();

            // Service de génération de rapport d'import Hydra.
            setup.RegisterService<IHydraImportReportService, EmptyHydraImportReportService>();
            // Import reading is split by interface: a model import service, a persistence service,
            // two CSV reader providers (unversioned and MagesV1) and an HTML import service.
            setup.RegisterService<IHydraModelImportService, HydraImportService>();
            setup.RegisterService<IHydraImportPersistenceService, HydraImportPersistenceService>();
            setup.RegisterService<IHydraCsvReaderProvider, HydraCsvReaderProvider>();
            setup.RegisterService<IHydraCsvReaderProviderMagesV1, HydraCsvReaderProviderMagesV1>();
            setup.RegisterService<IHtmlHydraImportService, HtmlHydraImportService>();

            // Validator
            setup.RegisterConfigurationVersionValidator<HydraValveEquipmentConstraintValidator>();
        }

        /// <inheritdoc/>
        public override void Starting(IExecutionApplicationModuleStartingContext context)
        {
            base.Starting(context);

            // Resolving here depends on the IHydraModelRunService registration made in the
            // execution Setup.
            IHydraModelRunService hydraModelRunService = context.GetService<IHydraModelRunService>();

            IHydraulicModelRunServiceFactory hydraulicServiceFactory = context.GetService<IHydraulicModelRunServiceFactory>();
            // The factory keys the run service by the HydraModel type. Runs for that model type
            // can then reach this service through the generic hydraulic factory.
            hydraulicServiceFactory.Register(typeof(HydraModel), hydraModelRunService);
        }

        /// <inheritdoc/>
        public override void Started(IExecutionApplicationModuleStartedContext context)
        {
            // After the base call, a HydraHierarchyBuilder built over the context's entity store
            // extends the system hierarchy, and the exports are then registered.
            base.Started(context);

            // Enregistrement du constructeur d'hiérarchie de la modélisation hydraulique.
            context.GetService<IHierarchyService>().RegisterHierarchyExtender(StandardHierarchies.System, new HydraHierarchyBuilder(context.EntityStore));

            // Registration de l'export hydra.
            RegisterConfigurationExport(context);
        }

        /// <inheritdoc/>
        protected override void OnInitialize(Em2s.Runtime.RuntimeInitializationContext context)
        {
            // HydraEnvironment is filled from the "Hydra" section after the configurator options.
            // Its UseRemoteExecution flag later makes GetModelDirectory choose the network share
            // instead of the local data directory.
            base.OnInitialize(context);

            // Configurator
            context.Features.Configurator(options =>
            {
                // Every object entity in this module's assembly is registered, so new entity types
                // in the assembly are picked up without a separate line.
                options.RegisterObjectEntitiesFromAssembly(GetType().Assembly);
                options.RegisterConfiguratorFormMetadataBuilder<HydraConfigurationFormBuilder>();
                // The tree builder registered here is HydraConfigurationTreeBuilder. Its Configure
                // adds the HydraModel node and its folders.
                options.RegisterConfiguratorTreeBuilder<HydraConfigurationTreeBuilder>();
                options.RegisterAutoConfigurator<HydraBranchAutoConfigurator>();
            });

            // Emplacement du répertoire de stockage des fichiers de sortie Hydra.
            HydraEnvironment.InitializeEnvironment(context.Configuration.GetSection("Hydra"));
        }

        /// <summary>
        /// Enregistre les configurations pour l'export.
        /// </summary>
        /// <param name="context"> The context. </param>
        private void RegisterConfigurationExport(IExecutionApplicationModuleStartedContext context)
        {
            // Register returns the manager, which allows the chain. Each export definition is
            // keyed by its own static FileName.
            context.GetService<IConfigurationExportManager>()
                   .Register(HydraBranchExportDefinition.FileName,
                             new HydraBranchExportDefinition())
                   .Register(HydraRtcConfigurationExportDefinition.FileName,
                             new HydraRtcConfigurationExportDefinition())
                   .Register(HydraVariableConditionalTimeSeriesExportDefinition.FileName,
                             new HydraVariableConditionalTimeSeriesExportDefinition());
        }
    }
}
