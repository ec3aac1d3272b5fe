/*
 * Runs a hydra job through an external remote-execution library, either on a configured remote
 * node or on the local machine. Execute takes connection settings from HydraEnvironment and job
 * settings from the context, has RemoteExecutionBehavior prepare run information, then passes it,
 * with a progress context carrying cancellation, job names and task progress, to
 * RemoteExecutionBehavior.Execute and returns its string result.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.Extensions.Logging;
using FendaVia.ComputeManager.Client;
using FendaVia.Em2s;
using FendaVia.Influx.Model.Hydraulic.Execution;

namespace FendaVia.Influx.Hydra.Execution;

[ExcludeFromCodeCoverage(Justification = "Calls external dll")]
public class RemoteHydraExecutable(ILogger<IHydraExecutable> logger) : IHydraExecutable
{
	internal const string Localhost = "localhost";

	private readonly ILogger<IHydraExecutable> logger = logger;

	public string Execute(HydraExecutableContext context)
	{
		logger.LogInformation($"Starting hydra remote process on '{HydraEnvironment.RemoteNodeAddress}' Job name='{context.JobUniqueName}', Job desc='{context.JobDescription}'");

		// With remote execution off only the address becomes localhost; port, credentials and SSL
		// still come from HydraEnvironment.
		var remoteAddress = HydraEnvironment.UseRemoteExecution ? HydraEnvironment.RemoteNodeAddress : Localhost;

		RemoteProcessInformation information = RemoteExecutionBehavior.PrepareRunInformation(new RemoteProcessInformationContext
		{
			ExecutableProfileName = context.ExecutableProfileName,
			ExecutionTimeout = context.ExecutionTimeout,
			RunDirectory = context.RunDirectory,
			RemoteNodePort = HydraEnvironment.RemoteNodePort,
			RemoteNodeAddress = remoteAddress,
			RemoteNodeUserName = HydraEnvironment.RemoteNodeUserName,
			RemoteNodePassword = HydraEnvironment.RemoteNodePassword,
			UseSsl = HydraEnvironment.RemoteNodeUseSsl,
			ProcessStartLog = StringHelper.FormatCurrentCulture(HydraResources.StartingHydraProcess, remoteAddress, context.ExecutableProfileName, context.RunDirectory),
			Logger = logger,
		});

		var progressContext = new RemoteExecutionContext
		{
			CancellationToken = context.CancellationToken,
			EndOfProcess = HydraResources.EndOfHydraProcess,
			JobDescription = context.JobDescription,
			JobUniqueName = context.JobUniqueName,
			TaskProgress = context.Task,
			TaskProgressResource = HydraResources.HydraProcessStarted,
			Logger = logger,
		};
		return RemoteExecutionBehavior.Execute(information, progressContext);
	}
}
