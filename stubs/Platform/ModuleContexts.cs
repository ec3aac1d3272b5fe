// Stand-in for the host platform (not the real host): what the host hands to a module during start-up.
using System.Collections.Concurrent;
using FendaVia.Em2s.Configuration;
using FendaVia.Em2s.Execution;
using FendaVia.Influx.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace FendaVia.Em2s
{
    /// <summary>
    /// Handed to <c>InfluxModule.Initialize</c>.
    /// </summary>
    public class EntityApplicationModuleInitializationContext
    {
    }

    /// <summary>
    /// Registrations made during initialization.
    /// </summary>
    public static class EntityApplicationModuleInitializationContextExtension
    {
        private static readonly ConcurrentDictionary<string, Type> importServices = new(StringComparer.Ordinal);

        /// <summary>The import services by key (a process-wide registration).</summary>
        public static IReadOnlyDictionary<string, Type> ImportServices => importServices;

        /// <summary>
        /// Records <typeparamref name="T"/> as the import service of <paramref name="key"/>. Registering the
        /// same pair again is harmless; another type under a known key is refused.
        /// </summary>
        public static void RegisterImportService<T>(string key)
            where T : class, IConfigurationImport
        {
            ArgumentException.ThrowIfNullOrEmpty(key);

            var registered = importServices.GetOrAdd(key, typeof(T));
            if (registered != typeof(T))
            {
                throw new InvalidOperationException($"The import key '{key}' is already registered for {registered}.");
            }
        }
    }
}

namespace FendaVia.Em2s.Execution
{
    /// <summary>
    /// Registers services in the execution container (services of the entity store).
    /// </summary>
    public class ExecutionApplicationModuleSetup
    {
        private readonly IServiceCollection services;

        public ExecutionApplicationModuleSetup(IServiceCollection services)
        {
            this.services = services ?? throw new ArgumentNullException(nameof(services));
        }

        public void RegisterEntityStoreService<TService, TImplementation>()
            where TService : class
            where TImplementation : class, TService
        {
            services.AddSingleton<TService, TImplementation>();
        }
    }

    /// <summary>Handed to <c>InfluxModule.Starting</c>.</summary>
    public interface IExecutionApplicationModuleStartingContext
    {
        T GetService<T>();
    }

    /// <summary>Handed to <c>InfluxModule.Started</c>.</summary>
    public interface IExecutionApplicationModuleStartedContext
    {
        IEntityStore EntityStore { get; }

        T GetService<T>();
    }

    /// <summary>The host's starting/started context over the execution container.</summary>
    public class ExecutionApplicationModuleContext : IExecutionApplicationModuleStartingContext, IExecutionApplicationModuleStartedContext
    {
        private readonly IServiceProvider services;

        public ExecutionApplicationModuleContext(IServiceProvider services, IEntityStore entityStore)
        {
            this.services = services ?? throw new ArgumentNullException(nameof(services));
            EntityStore = entityStore ?? throw new ArgumentNullException(nameof(entityStore));
        }

        public IEntityStore EntityStore { get; }

        /// <summary>Resolves a service of the execution container; a missing service throws.</summary>
        public T GetService<T>() => services.GetRequiredService<T>();
    }
}

namespace FendaVia.Em2s.Configuration
{
    /// <summary>
    /// Registers services in the configuration container and records configuration version validators.
    /// </summary>
    public class ConfigurationApplicationModuleSetup
    {
        private readonly IServiceCollection services;
        private readonly ICollection<Type> validatorTypes;

        public ConfigurationApplicationModuleSetup(IServiceCollection services, ICollection<Type> validatorTypes)
        {
            this.services = services ?? throw new ArgumentNullException(nameof(services));
            this.validatorTypes = validatorTypes ?? throw new ArgumentNullException(nameof(validatorTypes));
        }

        public void RegisterService<TService, TImplementation>()
            where TService : class
            where TImplementation : class, TService
        {
            services.AddSingleton<TService, TImplementation>();
        }

        public void RegisterConfigurationVersionValidator<T>()
            where T : class, IConfigurationVersionValidator
        {
            if (!validatorTypes.Contains(typeof(T)))
            {
                validatorTypes.Add(typeof(T));
            }
        }
    }
}
