// Stand-in for the host platform (not the real host): runtime initialization and the configurator feature.
using System.Reflection;
using FendaVia.Em2s;
using FendaVia.Em2s.Runtime;
using FendaVia.Influx.AutoConfigurators;
using Lordetro.Em2s.Configuration;
using Lordetro.Em2s.Configuration.Services;
using Microsoft.Extensions.Configuration;

namespace FendaVia.Em2s.Runtime
{
    /// <summary>
    /// Handed to <c>InfluxModule.OnInitialize</c>: the host's configuration and its features.
    /// </summary>
    public class RuntimeInitializationContext
    {
        public RuntimeInitializationContext(IConfiguration configuration, RuntimeFeatures features)
        {
            Configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
            Features = features ?? throw new ArgumentNullException(nameof(features));
        }

        public IConfiguration Configuration { get; }

        public RuntimeFeatures Features { get; }
    }

    /// <summary>
    /// The runtime features, one options object per feature type.
    /// </summary>
    public class RuntimeFeatures
    {
        private readonly Dictionary<Type, object> features = new();

        /// <summary>The options of feature <typeparamref name="T"/>, created on first use.</summary>
        public T GetOrAdd<T>()
            where T : class, new()
        {
            lock (features)
            {
                if (!features.TryGetValue(typeof(T), out var feature))
                {
                    feature = new T();
                    features.Add(typeof(T), feature);
                }

                return (T)feature;
            }
        }
    }
}

namespace Lordetro.Em2s.Application.Configurator
{
    /// <summary>
    /// What modules declare to the configurator: entity assemblies, form metadata builders, tree
    /// builders and auto-configurators (types, created and called by the host).
    /// </summary>
    public class ConfiguratorOptions
    {
        private readonly List<Assembly> entityAssemblies = new();
        private readonly List<Type> formMetadataBuilderTypes = new();
        private readonly List<Type> treeBuilderTypes = new();
        private readonly List<Type> autoConfiguratorTypes = new();

        public IReadOnlyList<Assembly> EntityAssemblies => entityAssemblies;

        public IReadOnlyList<Type> FormMetadataBuilderTypes => formMetadataBuilderTypes;

        public IReadOnlyList<Type> TreeBuilderTypes => treeBuilderTypes;

        public IReadOnlyList<Type> AutoConfiguratorTypes => autoConfiguratorTypes;

        /// <summary>The concrete entity types of the registered assemblies.</summary>
        public IEnumerable<Type> ObjectEntityTypes =>
            entityAssemblies.SelectMany(a => a.GetTypes())
                            .Where(t => t.IsClass && !t.IsAbstract && typeof(EntityBase).IsAssignableFrom(t));

        public void RegisterObjectEntitiesFromAssembly(Assembly assembly)
        {
            ArgumentNullException.ThrowIfNull(assembly);
            AddOnce(entityAssemblies, assembly);
        }

        public void RegisterConfiguratorFormMetadataBuilder<T>()
            where T : class, IFormMetadataBuilder
            => AddOnce(formMetadataBuilderTypes, typeof(T));

        public void RegisterConfiguratorTreeBuilder<T>()
            where T : class, IConfigurationTreeServiceBuilder
            => AddOnce(treeBuilderTypes, typeof(T));

        public void RegisterAutoConfigurator<T>()
            where T : class, IConfigurationVersionAutoConfigurator
            => AddOnce(autoConfiguratorTypes, typeof(T));

        private static void AddOnce<T>(List<T> list, T item)
        {
            if (!list.Contains(item))
            {
                list.Add(item);
            }
        }
    }

    public static class ConfiguratorRuntimeFeaturesExtensions
    {
        /// <summary>Declares configurator registrations.</summary>
        public static RuntimeFeatures Configurator(this RuntimeFeatures features, Action<ConfiguratorOptions> configure)
        {
            ArgumentNullException.ThrowIfNull(features);
            ArgumentNullException.ThrowIfNull(configure);

            configure(features.GetOrAdd<ConfiguratorOptions>());
            return features;
        }
    }
}

namespace FendaVia.Influx
{
    /// <summary>
    /// Where the host keeps its data on this machine. The stand-in host sets these from its
    /// configuration ("Influx:DataDirectory", "Influx:NetShareDataDirectory").
    /// </summary>
    public static class InfluxEnvironment
    {
        public static string DataDirectory { get; set; } = Path.Combine(Path.GetTempPath(), "Influx", "Data");

        /// <summary>The data directory shared with remote compute nodes.</summary>
        public static string NetShareDataDirectory { get; set; } = Path.Combine(Path.GetTempPath(), "Influx", "NetShare");
    }
}
