using System;
using System.Threading;
using FendaVia.Em2s;
using FendaVia.Influx.Execution;
using FendaVia.Influx.Hydra.Entities;
using FendaVia.Influx.Hydra.Project;
using FendaVia.Influx.Model.Hydraulic;

namespace FendaVia.Influx.Hydra.Execution
{
    /// <summary>
    /// Contains information needed to kick off a Hydra model execution.
    /// </summary>
    public class HydraExecutableContext
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="HydraExecutableContext" /> class.
		/// </summary>
		/// <param name="runConfiguration">The run configuration.</param>
		/// <param name="runDirectory">The run directory.</param>
		/// <param name="executeTask">The execute task.</param>
		/// <param name="cancellationToken">The cancellation token.</param>
		public HydraExecutableContext(RunConfiguration runConfiguration, string runDirectory, TaskProgress executeTask, CancellationToken cancellationToken = default(CancellationToken))
		{
			ValidationHelper.IsNotNull(runConfiguration);
			ValidationHelper.IsNotNullOrWhiteSpace(runDirectory);
			ValidationHelper.IsNotNull(executeTask);

			// Only Hydra models can be run through this context; any other model type throws.
			var hydraModel = runConfiguration.Model as HydraModel;

			if (hydraModel == null)
				throw new InvalidOperationException("Cannot found a valid model in the run configuration.");

			ModelName = hydraModel.Name;
			ExecutableProfileName = hydraModel.ExecutableProfileName;

			RunDirectory = runDirectory;
			ExecutionTimeout = runConfiguration.Timeout;

			Task = executeTask;
			CancellationToken = cancellationToken;

			// Spaces are removed so the job name has no spaces, e.g. model "My Model" and run "Run
			// A" give "MyModel_RunA_Hydra".
			JobUniqueName = ModelName.Replace(@" ", string.Empty).Trim() + @"_" + runConfiguration.Name.Replace(@" ", string.Empty).Trim() + "_Hydra";
			JobDescription = $"Hydra {ModelName} - {runConfiguration.Name} [{Environment.MachineName}]";

			// A simulation id is appended so that jobs from different simulations of the same
			// model and run get distinct names.
			if (InfluxAsyncQueryOptions.SimulationId != null)
			{
				JobUniqueName += $"_Simulation_{InfluxAsyncQueryOptions.SimulationId.Value}";
				JobDescription = $"Hydra {ModelName} - {runConfiguration.Name} (Simulation ID : {InfluxAsyncQueryOptions.SimulationId.Value}) [{Environment.MachineName}]";
			}
		}

		/// <summary>
		/// Gets the name of the model.
		/// </summary>
		/// <value>The name of the model.</value>
		public string ModelName { get; }

		/// <summary>
		/// Gets the name executable profile name.
		/// </summary>
		/// <value>The executable profile name.</value>
		public string ExecutableProfileName { get; }

		/// <summary>
		/// Gets the compute manager job name.
		/// </summary>
		/// <value>The name of the job.</value>
		public string JobUniqueName { get; }

		/// <summary>
		/// Gets the compute manager job description.
		/// </summary>
		/// <value>The job description.</value>
		public string JobDescription { get; }

		/// <summary>
		/// Gets the run directory.
		/// </summary>
		/// <value>The run directory.</value>
		public string RunDirectory { get; }

		/// <summary>
		/// Gets the execution timeout.
		/// </summary>
		/// <value>The execution timeout.</value>
		public TimeSpan ExecutionTimeout { get; }

		/// <summary>
		/// Gets the task.
		/// </summary>
		/// <value>The task.</value>
		public TaskProgress Task { get; }

		/// <summary>
		/// Gets the cancellation token.
		/// </summary>
		/// <value>The cancellation token.</value>
		public CancellationToken CancellationToken { get; }
	}
}
