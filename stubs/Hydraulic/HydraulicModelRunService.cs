// Stand-in for the host platform (not the real host): the run-service contract of the generic
// hydraulic layer (one run service per model type, the inputs the host builds for every run).
using System.Collections.Concurrent;

namespace FendaVia.Influx.Model.Hydraulic.Execution
{
    /// <summary>
    /// Runs the models of one model type: makes the start info, runs and reads results back.
    /// </summary>
    public interface IHydraulicModelRunService
    {
        /// <summary>
        /// Makes the start info of a run from the run configuration, the time of forecast (UTC)
        /// and the user's parameters (may be null, e.g. for a scheduled run).
        /// </summary>
        HydraulicModelRunStartInfo CreateStartInfo(RunConfiguration runConfiguration,
            DateTime timeOfForecast,
            HydraulicModelRunUserParameters userParameters);

        /// <summary>
        /// Runs the model of <see cref="HydraulicModelRunInputs.RunConfiguration"/> and returns its execution.
        /// </summary>
        HydraulicModelExecution<HydraulicModel> Run(HydraulicModelRunStartInfo startInfo,
            HydraulicModelRunInputs inputs,
            TaskProgress taskProgress,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Reads the results of an execution for a query.
        /// </summary>
        IList<HydraulicModelElementResults> ReadResults(RunConfiguration runConfiguration,
            HydraulicModelExecution<HydraulicModel> execution,
            HydraulicReadResultQuery query);
    }

    /// <summary>
    /// What the generic hydraulic layer builds for every run, whatever the model type.
    /// </summary>
    public class HydraulicModelRunInputs
    {
        public HydraulicModelRunInputs(RunConfiguration runConfiguration)
        {
            RunConfiguration = runConfiguration ?? throw new ArgumentNullException(nameof(runConfiguration));
        }

        /// <summary>The run configuration of the run; its Model is the model to run.</summary>
        public RunConfiguration RunConfiguration { get; }

        /// <summary>Flow boundary inputs, one per node (FlowBoundaryConfigurations).</summary>
        public IList<HydraulicModelElementBoundariesInput> FlowBoundaries { get; } = new List<HydraulicModelElementBoundariesInput>();

        /// <summary>Level boundary inputs, one per node (LevelBoundaryConfigurations).</summary>
        public IList<HydraulicModelElementBoundariesInput> LevelBoundaries { get; } = new List<HydraulicModelElementBoundariesInput>();

        /// <summary>Standard rain inputs, one per catchment (RainBoundaryConfigurations).</summary>
        public IList<HydraulicModelRainBoundariesInput> RainBoundaries { get; } = new List<HydraulicModelRainBoundariesInput>();

        /// <summary>Control-rule periods built through the registered IModelControlRuleConverter.</summary>
        public IList<ControlRuleBase> ControlRules { get; } = new List<ControlRuleBase>();

        /// <summary>The previous execution of the same model, used as hotstart; null for a cold start.</summary>
        public HydraulicModelExecution<HydraulicModel> PreviousExecution { get; set; }
    }

    /// <summary>
    /// Keeps the run service of each model type.
    /// </summary>
    public interface IHydraulicModelRunServiceFactory
    {
        /// <summary>Registers the run service of a model type (a <see cref="HydraulicModel"/> type).</summary>
        void Register(Type modelType, IHydraulicModelRunService service);

        /// <summary>Gets the run service of a model type, or of its closest registered base type.</summary>
        IHydraulicModelRunService GetRunService(Type modelType);
    }

    /// <summary>
    /// The host's <see cref="IHydraulicModelRunServiceFactory"/>.
    /// </summary>
    public class HydraulicModelRunServiceFactory : IHydraulicModelRunServiceFactory
    {
        private readonly ConcurrentDictionary<Type, IHydraulicModelRunService> services = new();

        /// <inheritdoc />
        public void Register(Type modelType, IHydraulicModelRunService service)
        {
            ArgumentNullException.ThrowIfNull(modelType);
            ArgumentNullException.ThrowIfNull(service);

            if (!typeof(HydraulicModel).IsAssignableFrom(modelType))
                throw new ArgumentException($"{modelType} is not a hydraulic model type.", nameof(modelType));

            if (!services.TryAdd(modelType, service))
                throw new InvalidOperationException($"A run service is already registered for {modelType}.");
        }

        /// <inheritdoc />
        public IHydraulicModelRunService GetRunService(Type modelType)
        {
            ArgumentNullException.ThrowIfNull(modelType);

            for (var type = modelType; type != null; type = type.BaseType)
            {
                if (services.TryGetValue(type, out var service))
                    return service;
            }

            throw new InvalidOperationException($"No run service is registered for {modelType}.");
        }
    }
}
