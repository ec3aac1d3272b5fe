// Stand-in for the host platform (not the real host): a small host that starts modules the way the
// platform does (HOST.md, "Start-up") and gives example/ and tests/ access to what they registered.
using System.Reflection;
using FendaVia.ComputeManager.Batch.Client;
using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;
using FendaVia.Em2s.Execution;
using FendaVia.Em2s.Runtime;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Influx.AutoConfigurators;
using FendaVia.Influx.Configuration;
using FendaVia.Influx.Configuration.Export;
using FendaVia.Influx.Entities;
using FendaVia.Influx.EquipmentConstraint;
using FendaVia.Influx.Execution;
using FendaVia.Influx.Hierarchies;
using FendaVia.Influx.Model.Hydraulic.Execution;
using FendaVia.Influx.Module;
using FendaVia.Influx.Service;
using Lordetro.Em2s.Application.BuildingBlocks.Modularity;
using Lordetro.Em2s.Application.Configurator;
using Lordetro.Em2s.Configuration;
using Lordetro.Em2s.Configuration.Services;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace FendaVia.Influx.Hosting
{
    /// <summary>
    /// Starts a module and its dependencies: Initialize -> Setup(execution) -> Setup(configuration) ->
    /// OnInitialize(runtime) -> Starting -> Started, each phase for every module, dependencies first.
    /// Two containers: execution (RegisterEntityStoreService) and configuration (RegisterService).
    /// </summary>
    public sealed class StandInHost : IDisposable
    {
        private readonly IServiceCollection executionCollection = new ServiceCollection();
        private readonly IServiceCollection configurationCollection = new ServiceCollection();
        private readonly List<Type> validatorTypes = new();
        private readonly RuntimeFeatures features = new();
        private readonly ILoggerFactory loggerFactory;
        private List<InfluxModule> modules;
        private ServiceProvider executionServices;
        private ServiceProvider configurationServices;

        /// <param name="configuration">
        /// The host's configuration: the module's "Hydra" section, and optionally "Influx:DataDirectory",
        /// "Influx:NetShareDataDirectory" (set on <see cref="InfluxEnvironment"/>) and "Influx:WorkingDirectory".
        /// </param>
        /// <param name="loggerFactory">The loggers' factory; null gives loggers that write nothing.</param>
        public StandInHost(IConfiguration configuration, ILoggerFactory loggerFactory = null)
        {
            Configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
            this.loggerFactory = loggerFactory ?? NullLoggerFactory.Instance;

            var influx = configuration.GetSection("Influx");
            if (!string.IsNullOrEmpty(influx["DataDirectory"]))
            {
                InfluxEnvironment.DataDirectory = influx["DataDirectory"];
            }

            if (!string.IsNullOrEmpty(influx["NetShareDataDirectory"]))
            {
                InfluxEnvironment.NetShareDataDirectory = influx["NetShareDataDirectory"];
            }

            WorkingDirectory = string.IsNullOrEmpty(influx["WorkingDirectory"])
                ? Path.Combine(Path.GetTempPath(), "Influx", "Work")
                : influx["WorkingDirectory"];

            // The compute manager's executable profiles (profile name -> command line).
            ExecutableProfiles.ConfigureFrom(configuration);

            Quantities = Enum.GetValues<StandardQuantities>().ToDictionary(q => q, q => new Quantity(q.ToString()));
        }

        public IConfiguration Configuration { get; }

        /// <summary>The host's data (one store, shared by both containers).</summary>
        public InMemoryEntityStore EntityStore { get; } = new();

        /// <summary>The hierarchy service (its extenders, and <see cref="BuildHierarchy"/>).</summary>
        public HierarchyService HierarchyService { get; } = new();

        /// <summary>The export manager (its definitions by name).</summary>
        public ConfigurationExportManager ExportManager { get; } = new();

        /// <summary>The reroutings (one manager shared by both containers).</summary>
        public ReroutingManager ReroutingManager { get; } = new();

        /// <summary>The run service of each model type.</summary>
        public HydraulicModelRunServiceFactory RunServiceFactory { get; } = new();

        /// <summary>The configuration's quantities, by standard quantity (all of them by default).</summary>
        public Dictionary<StandardQuantities, Quantity> Quantities { get; }

        /// <summary>The import context's working directory.</summary>
        public string WorkingDirectory { get; }

        /// <summary>Validate the containers when they are built (default true): a registration that cannot be built stops <see cref="Start"/>.</summary>
        public bool ValidateOnBuild { get; set; } = true;

        public bool IsStarted => modules is not null;

        /// <summary>The started modules, dependencies first.</summary>
        public IReadOnlyList<InfluxModule> Modules => (IReadOnlyList<InfluxModule>)modules ?? Array.Empty<InfluxModule>();

        /// <summary>The execution container (after <see cref="Start"/>).</summary>
        public IServiceProvider ExecutionServices => executionServices ?? throw NotStarted();

        /// <summary>The configuration container (after <see cref="Start"/>).</summary>
        public IServiceProvider ConfigurationServices => configurationServices ?? throw NotStarted();

        /// <summary>The registrations of the execution container (the host's and the modules').</summary>
        public IReadOnlyList<ServiceDescriptor> ExecutionRegistrations => executionCollection.ToList();

        /// <summary>The registrations of the configuration container (the host's and the modules').</summary>
        public IReadOnlyList<ServiceDescriptor> ConfigurationRegistrations => configurationCollection.ToList();

        /// <summary>The recorded configuration version validators.</summary>
        public IReadOnlyList<Type> ValidatorTypes => validatorTypes;

        /// <summary>The import services by key (RegisterImportService).</summary>
        public IReadOnlyDictionary<string, Type> ImportServices => EntityApplicationModuleInitializationContextExtension.ImportServices;

        /// <summary>The configurator records: entity assemblies, form metadata builders, tree builders, auto-configurators.</summary>
        public ConfiguratorOptions Configurator => features.GetOrAdd<ConfiguratorOptions>();

        /// <summary>Runs the life cycle of <paramref name="module"/> and of the modules it depends on.</summary>
        public void Start(InfluxModule module)
        {
            ArgumentNullException.ThrowIfNull(module);
            if (IsStarted)
            {
                throw new InvalidOperationException("The host is already started.");
            }

            var ordered = OrderModules(module);

            AddHostServices(executionCollection);
            AddHostServices(configurationCollection);
            configurationCollection.AddSingleton<IConfigurationApplication>(new ConfigurationApplication(EntityStore, WorkingDirectory));

            var initializationContext = new EntityApplicationModuleInitializationContext();
            ordered.ForEach(m => m.Initialize(initializationContext));

            var executionSetup = new ExecutionApplicationModuleSetup(executionCollection);
            ordered.ForEach(m => m.Setup(executionSetup));

            var configurationSetup = new ConfigurationApplicationModuleSetup(configurationCollection, validatorTypes);
            ordered.ForEach(m => m.Setup(configurationSetup));

            var runtimeContext = new RuntimeInitializationContext(Configuration, features);
            ordered.ForEach(m => m.InitializeRuntime(runtimeContext));

            var options = new ServiceProviderOptions { ValidateOnBuild = ValidateOnBuild, ValidateScopes = true };
            executionServices = executionCollection.BuildServiceProvider(options);
            configurationServices = configurationCollection.BuildServiceProvider(options);
            EntityStore.Services = configurationServices;
            modules = ordered;

            var context = new ExecutionApplicationModuleContext(executionServices, EntityStore);
            ordered.ForEach(m => m.Starting(context));
            ordered.ForEach(m => m.Started(context));
        }

        /// <summary>
        /// Resolves every service registered in both containers (open generics excepted) and creates, through
        /// the configuration container, every validator, import service and configurator type; throws with the
        /// list of failures.
        /// </summary>
        public void VerifyRegistrations()
        {
            var failures = new List<string>();

            void Check(string container, string what, Func<object> create)
            {
                try
                {
                    if (create() is null)
                    {
                        failures.Add($"[{container}] {what}: resolved to null.");
                    }
                }
                catch (Exception e)
                {
                    failures.Add($"[{container}] {what}: {e.GetType().Name}: {e.Message}");
                }
            }

            foreach (var (name, provider, collection) in new[] { ("execution", ExecutionServices, executionCollection), ("configuration", ConfigurationServices, configurationCollection) })
            {
                foreach (var serviceType in collection.Select(d => d.ServiceType).Where(t => !t.IsGenericTypeDefinition).Distinct())
                {
                    Check(name, serviceType.FullName, () => provider.GetRequiredService(serviceType));
                }
            }

            var created = validatorTypes.Concat(ImportServices.Values)
                                        .Concat(Configurator.FormMetadataBuilderTypes)
                                        .Concat(Configurator.TreeBuilderTypes)
                                        .Concat(Configurator.AutoConfiguratorTypes);
            foreach (var type in created.Distinct())
            {
                Check("configuration", type.FullName, () => ActivatorUtilities.CreateInstance(ConfigurationServices, type));
            }

            if (failures.Count > 0)
            {
                throw new InvalidOperationException($"{failures.Count} registration(s) cannot be resolved:{Environment.NewLine}{string.Join(Environment.NewLine, failures)}");
            }
        }

        /// <summary>Creates the import service registered under <paramref name="key"/> (its parameterless constructor, or through the configuration container).</summary>
        public IConfigurationImport CreateImportService(string key)
        {
            if (!ImportServices.TryGetValue(key, out var type))
            {
                throw new KeyNotFoundException($"No import service is registered under '{key}'.");
            }

            // The registration holds a type, not a container registration: the host creates the service
            // with its parameterless constructor when it has one (it then builds what it uses itself).
            return (IConfigurationImport)(type.GetConstructor(Type.EmptyTypes) != null
                ? Activator.CreateInstance(type)
                : ActivatorUtilities.CreateInstance(ConfigurationServices, type));
        }

        /// <summary>An import context over the entity store (its changes go into the store).</summary>
        public ImportContext CreateImportContext() => new(ConfigurationServices.GetRequiredService<IConfigurationApplication>());

        /// <summary>Creates the recorded validators through the configuration container.</summary>
        public IReadOnlyList<IConfigurationVersionValidator> CreateValidators() =>
            validatorTypes.Select(t => (IConfigurationVersionValidator)ActivatorUtilities.CreateInstance(ConfigurationServices, t)).ToList();

        /// <summary>
        /// Validates the configuration version held by the entity store: every entity (those of the
        /// store and those they hold through entity references and collections, each once) in its own
        /// context, then every recorded validator; returns the collected errors and warnings.
        /// </summary>
        public ConfigurationVersionValidationContext ValidateConfiguration()
        {
            var context = new ConfigurationVersionValidationContext(EntityStore);
            foreach (var entity in GetConfigurationEntities())
            {
                context.Validate(entity);
            }

            foreach (var validator in CreateValidators())
            {
                validator.Validate(context);
            }

            return context;
        }

        /// <summary>
        /// Saves an entity: lets an Influx entity prepare itself (its save hook, with <see cref="Quantities"/>),
        /// then stores it in place of the entity of the same id, or adds it.
        /// </summary>
        public void SaveEntity(EntityBase entity)
        {
            ArgumentNullException.ThrowIfNull(entity);
            if (entity is InfluxEntityBase influxEntity)
            {
                influxEntity.SaveInfluxEntity(new InfluxEntitySaveChangesContext(Quantities));
            }

            EntityStore.Update(entity);
        }

        /// <summary>The entities of the store, then the entities they hold (references, entity collections), each once.</summary>
        public IReadOnlyList<EntityBase> GetConfigurationEntities()
        {
            var found = new List<EntityBase>();
            var seen = new HashSet<EntityBase>(ReferenceEqualityComparer.Instance);
            var pending = new Queue<EntityBase>(EntityStore.All);
            while (pending.Count > 0)
            {
                var entity = pending.Dequeue();
                if (!seen.Add(entity))
                {
                    continue;
                }

                found.Add(entity);
                foreach (var property in ReflectionTools.GetProperties(entity.GetType())
                                                        .Where(p => ReflectionTools.IsReference(p.PropertyType) || ReflectionTools.IsEntityCollection(p.PropertyType)))
                {
                    var value = property.GetValue(entity);
                    var held = value switch
                    {
                        IEntityReference reference => new[] { reference.Instance },
                        IEntityCollection collection => collection.Items.OfType<EntityBase>(),
                        _ => Enumerable.Empty<EntityBase>(),
                    };
                    foreach (var child in held.Where(e => e is not null))
                    {
                        pending.Enqueue(child);
                    }
                }
            }

            return found;
        }

        /// <summary>Creates the form metadata builders and records what they declare.</summary>
        public FormMetadataService BuildFormMetadata()
        {
            var service = new FormMetadataService();
            foreach (var type in Configurator.FormMetadataBuilderTypes)
            {
                ((IFormMetadataBuilder)ActivatorUtilities.CreateInstance(ConfigurationServices, type)).Configure(service);
            }

            return service;
        }

        /// <summary>Creates the tree builders and records the configuration tree they declare.</summary>
        public ConfigurationTreeService BuildConfigurationTree()
        {
            var service = new ConfigurationTreeService();
            foreach (var type in Configurator.TreeBuilderTypes)
            {
                ((IConfigurationTreeServiceBuilder)ActivatorUtilities.CreateInstance(ConfigurationServices, type)).Configure(service);
            }

            return service;
        }

        /// <summary>Runs the auto-configurators over the entity store with <see cref="Quantities"/>.</summary>
        public AutoConfigurationVersionContext RunAutoConfigurators()
        {
            var context = new AutoConfigurationVersionContext(EntityStore, Quantities);
            foreach (var type in Configurator.AutoConfiguratorTypes)
            {
                ((IConfigurationVersionAutoConfigurator)ActivatorUtilities.CreateInstance(ConfigurationServices, type)).Configure(context);
            }

            return context;
        }

        /// <summary>Builds a hierarchy (the system one by default) by calling its extenders.</summary>
        public Hierarchy BuildHierarchy(string hierarchyName = StandardHierarchies.System) => HierarchyService.BuildHierarchy(hierarchyName);

        /// <summary>The run service registered for a model type (or its closest base type).</summary>
        public IHydraulicModelRunService GetRunService(Type modelType) => RunServiceFactory.GetRunService(modelType);

        public void Dispose()
        {
            executionServices?.Dispose();
            configurationServices?.Dispose();
        }

        private void AddHostServices(IServiceCollection services)
        {
            services.AddSingleton(Configuration);
            services.AddSingleton(loggerFactory);
            services.AddSingleton(typeof(ILogger<>), typeof(Logger<>));
            services.AddSingleton(EntityStore);
            services.AddSingleton<IEntityStore>(EntityStore);
            services.AddSingleton<IExecutionEntityStore>(EntityStore);
            services.AddSingleton<IHierarchyService>(HierarchyService);
            services.AddSingleton<IConfigurationExportManager>(ExportManager);
            services.AddSingleton<IHydraulicModelRunServiceFactory>(RunServiceFactory);
            services.AddSingleton<IReroutingManager>(ReroutingManager);
        }

        private static List<InfluxModule> OrderModules(InfluxModule module)
        {
            var ordered = new List<InfluxModule>();
            var visiting = new HashSet<Type>();

            void Visit(Type type, InfluxModule instance)
            {
                if (ordered.Any(m => m.GetType() == type))
                {
                    return;
                }

                if (!visiting.Add(type))
                {
                    throw new InvalidOperationException($"The module dependencies of {type} form a cycle.");
                }

                foreach (var dependency in type.GetCustomAttributes<ModuleDependencyAttribute>(true))
                {
                    if (!typeof(InfluxModule).IsAssignableFrom(dependency.ModuleType))
                    {
                        throw new InvalidOperationException($"{dependency.ModuleType} (a dependency of {type}) is not a module.");
                    }

                    Visit(dependency.ModuleType, null);
                }

                ordered.Add(instance ?? (InfluxModule)Activator.CreateInstance(type));
            }

            Visit(module.GetType(), module);
            return ordered;
        }

        private static InvalidOperationException NotStarted() => new("The host is not started.");
    }
}
