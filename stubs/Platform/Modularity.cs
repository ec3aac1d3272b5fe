// Stand-in for the host platform (not the real host): modules, their dependencies and life cycle.
using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;
using FendaVia.Em2s.Execution;
using FendaVia.Em2s.Runtime;

namespace Lordetro.Em2s.Application.BuildingBlocks.Modularity
{
    /// <summary>
    /// Declares a module the decorated module depends on; the host starts dependencies first.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public sealed class ModuleDependencyAttribute : Attribute
    {
        public ModuleDependencyAttribute(Type moduleType)
        {
            ModuleType = moduleType ?? throw new ArgumentNullException(nameof(moduleType));
        }

        public Type ModuleType { get; }
    }
}

namespace FendaVia.Influx.Module
{
    /// <summary>
    /// Base class of the modules. The host calls, in this order: Initialize, Setup (execution),
    /// Setup (configuration), OnInitialize (runtime), Starting, Started.
    /// </summary>
    public abstract class InfluxModule
    {
        public virtual void Initialize(EntityApplicationModuleInitializationContext context)
        {
        }

        public virtual void Setup(ExecutionApplicationModuleSetup setup)
        {
        }

        public virtual void Setup(ConfigurationApplicationModuleSetup setup)
        {
        }

        public virtual void Starting(IExecutionApplicationModuleStartingContext context)
        {
        }

        public virtual void Started(IExecutionApplicationModuleStartedContext context)
        {
        }

        protected virtual void OnInitialize(RuntimeInitializationContext context)
        {
        }

        /// <summary>The host's entry to the protected runtime initialization.</summary>
        internal void InitializeRuntime(RuntimeInitializationContext context) => OnInitialize(context);
    }

    /// <summary>The platform's core module (its services are pre-registered by the host).</summary>
    public class InfluxCoreModule : InfluxModule
    {
    }
}

namespace FendaVia.Influx.Model.Hydraulic
{
    using FendaVia.Influx.Module;
    using Lordetro.Em2s.Application.BuildingBlocks.Modularity;

    /// <summary>The generic hydraulic module (its services are pre-registered by the host).</summary>
    [ModuleDependency(typeof(InfluxCoreModule))]
    public class HydraulicModule : InfluxModule
    {
    }
}
