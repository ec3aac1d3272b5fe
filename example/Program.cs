/*
 * Entry point that starts the host through ExampleHost.Start and dispatches on the first argument,
 * passing the remaining arguments to the chosen command. Without arguments it runs "start", which
 * prints what the module registered: its run service, import services, hierarchy extenders, export
 * definitions, configurator builders, validators and service counts. The exit code of the command
 * is returned to the shell, and the host is disposed when Main returns.
 */
using FendaVia.Influx.Hosting;
using FendaVia.Influx.Hierarchies;
using FendaVia.Influx.Hydra.Entities;

namespace Hydra.Example;

/// <summary>
/// The host's part: starts HydraModule in the stand-in host and runs its jobs on a model folder.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        // With no arguments the command is "start".
        var command = args.FirstOrDefault() ?? "start";
        // The host is started before the command is checked, so an unknown command still starts
        // it. The using declaration disposes it after the command returns.
        using var host = ExampleHost.Start();
        switch (command)
        {
            case "start":
                PrintRegistrations(host, Console.Out);
                return 0;
            case "import":
                // args[1..] drops the command name, so each command sees only its own arguments.
                return ImportCommands.Import(host, args[1..], Console.Out);
            case "sync":
                return ImportCommands.Synchronize(host, args[1..], Console.Out);
            case "run":
                return RunCommand.Run(host, args[1..], Console.Out);
            case "export":
                return ExportCommand.Export(host, args[1..], Console.Out);
            case "forms":
                return ConfiguratorCommand.PrintFormsAndTree(host, Console.Out);
            case "validate":
                return ValidateCommand.Validate(host, args[1..], Console.Out);
            default:
                // An unknown command goes to standard error and returns 2, the same code the
                // commands use for usage errors.
                Console.Error.WriteLine($"Unknown command '{command}'. See README.md.");
                return 2;
        }
    }

    /// <summary>What the module registered during its start-up.</summary>
    public static void PrintRegistrations(StandInHost host, TextWriter output)
    {
        output.WriteLine($"Modules started: {string.Join(", ", host.Modules.Select(m => m.GetType().Name))}");
        // When no run service is registered for HydraModel, the null-conditional leaves the value
        // empty rather than throwing.
        output.WriteLine($"Run service for {nameof(HydraModel)}: {host.GetRunService(typeof(HydraModel))?.GetType().FullName}");
        foreach (var import in host.ImportServices)
        {
            output.WriteLine($"Import service \"{import.Key}\": {import.Value.FullName}");
        }

        foreach (var extender in host.HierarchyService.GetExtenders(StandardHierarchies.System))
        {
            output.WriteLine($"Hierarchy extender ({StandardHierarchies.System}): {extender.GetType().FullName}");
        }

        foreach (var definition in host.ExportManager.Definitions)
        {
            output.WriteLine($"Export definition \"{definition.Key}\": {definition.Value.GetType().FullName}");
        }

        foreach (var type in host.Configurator.FormMetadataBuilderTypes)
        {
            output.WriteLine($"Form metadata builder: {type.FullName}");
        }

        foreach (var type in host.Configurator.TreeBuilderTypes)
        {
            output.WriteLine($"Configurator tree builder: {type.FullName}");
        }

        foreach (var type in host.Configurator.AutoConfiguratorTypes)
        {
            output.WriteLine($"Auto-configurator: {type.FullName}");
        }

        foreach (var type in host.ValidatorTypes)
        {
            output.WriteLine($"Configuration version validator: {type.FullName}");
        }

        // The counts come from the host's registration lists. "all resolved" is fixed text, and
        // ExampleHost.Start has already called VerifyRegistrations.
        output.WriteLine($"Services: {host.ExecutionRegistrations.Count} execution, {host.ConfigurationRegistrations.Count} configuration, all resolved");
    }
}
