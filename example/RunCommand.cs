/*
 * Runs an imported model once for each forecast time and prints what each run produced. Run checks
 * its arguments and parses every time before any work, then imports the folder through
 * ImportCommands.ImportModel and reads the run inputs. It builds a single HydraulicModelRunner
 * whose execution store is shared by every run, then runs the configuration for the times in the
 * order given. After each run it prints the run summary, the execution record, the files in the
 * run directory and the converted result series. Exit codes are 2 for bad usage or a bad time, 1
 * for a missing folder, unreadable inputs or a failed run.
 */
using System.Globalization;
using System.Xml.Linq;
using FendaVia.Influx.Hosting;
using FendaVia.Influx.Model.Hydraulic;
using FendaVia.Influx.Model.Hydraulic.Execution;
using Microsoft.Extensions.DependencyInjection;

namespace Hydra.Example;

/// <summary>
/// The host's part of a run: imports a model folder, reads the run input file (<see cref="RunInputs"/>),
/// runs the model through the run service registered for HydraModel for each time of forecast (each
/// run after the first starts from the previous one when the run configuration's initialization is
/// Hotstart), then lists the files written in the run directory and prints the converted results.
/// </summary>
public static class RunCommand
{
    private const string Usage = "usage: run [--mages] MODEL_FOLDER RUN_INPUT_FILE TIME_OF_FORECAST [TIME_OF_FORECAST ...] (times UTC, e.g. 2024-03-04T06:00:00Z)";

    public static int Run(StandInHost host, string[] args, TextWriter output)
    {
        var magesV1 = args.Contains("--mages");
        var positional = args.Where(a => a != "--mages").ToList();
        // The minimum is the model folder, the run input file and one forecast time.
        if (positional.Count < 3 || positional.Any(a => a.StartsWith("--", StringComparison.Ordinal)))
        {
            output.WriteLine(Usage);
            return 2;
        }

        var times = new List<DateTime>();
        foreach (var text in positional.Skip(2))
        {
            // A time without an offset is taken as UTC, and one with an offset is converted: 07:00
            // at +01:00 becomes 06:00 UTC. All times are parsed before the import, so a bad time
            // costs no import.
            if (!DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out var time))
            {
                output.WriteLine($"'{text}' is not a time of forecast. {Usage}");
                return 2;
            }

            times.Add(time);
        }

        var folder = positional[0];
        if (!Directory.Exists(folder))
        {
            output.WriteLine($"The model folder '{folder}' does not exist.");
            return 1;
        }

        var model = ImportCommands.ImportModel(host, ImportCommands.ModelNameOf(folder), folder, magesV1, output);
        RunInputs inputs;
        try
        {
            // Only FormatException and IOException from reading the inputs are reported here;
            // other exceptions propagate.
            inputs = RunInputs.Read(host, model, positional[1]);
        }
        catch (Exception e) when (e is FormatException or IOException)
        {
            output.WriteLine(e.Message);
            return 1;
        }

        var configuration = inputs.RunConfiguration;
        output.WriteLine($"Run inputs {positional[1]}: run configuration '{configuration.Name}' of model {model.Name} ({(model.MagesV1Model ? "MagesV1" : "standard")}), "
                         + $"hindcast {configuration.Hindcast}, forecast {configuration.Forecast}, {inputs.Entities.Count} entities stored, {inputs.Reroutings.Count} rerouting(s).");

        // One runner serves every time, so a later run can find an earlier run in the shared
        // execution store when the configuration uses hotstart.
        var runner = CreateRunner(host);
        foreach (var timeOfForecast in times)
        {
            HydraulicModelRun run;
            try
            {
                run = runner.Run(configuration, timeOfForecast);
            }
            catch (Exception e) when (e is InvalidOperationException or ArgumentException or IOException or TimeoutException)
            {
                output.WriteLine($"The run for {timeOfForecast:yyyy-MM-dd HH:mm}Z failed: {e.GetType().Name}: {e.Message}");
                // A failed run stops the loop, so later times are not run.
                return 1;
            }

            // The record printed is the last one the store lists for the model.
            PrintRun(run, runner.Executions.GetRecords(model).Last(), output);
            PrintResults(runner.ReadResults(configuration, run), output);
        }

        return 0;
    }

    /// <summary>The host's side of runs over the started host (one execution store for every run it makes).</summary>
    public static HydraulicModelRunner CreateRunner(StandInHost host) =>
        new(host.RunServiceFactory,
            host.ExecutionServices.GetRequiredService<IModelControlRuleConverter>(),
            new HydraulicModelExecutionStore(host.EntityStore));

    private static void PrintRun(HydraulicModelRun run, XElement record, TextWriter output)
    {
        var execution = run.Execution;
        var inputs = run.Inputs;
        output.WriteLine();
        // A run whose inputs name a previous execution is reported as a hotstart from that run's
        // number and forecast time; otherwise it is a cold start.
        output.WriteLine($"== Run {execution.RunNumber} for {run.StartInfo.TimeOfForecast:yyyy-MM-dd HH:mm}Z ({run.StartInfo.StartTime:yyyy-MM-dd HH:mm}Z to {run.StartInfo.EndTime:yyyy-MM-dd HH:mm}Z)"
                         + (inputs.PreviousExecution != null ? $", hotstart from run {inputs.PreviousExecution.RunNumber} ({inputs.PreviousExecution.ForecastTime:yyyy-MM-dd HH:mm}Z)" : ", cold start"));
        output.WriteLine($"Host inputs: {inputs.FlowBoundaries.Count} flow boundary(ies), {inputs.LevelBoundaries.Count} level boundary(ies), {inputs.RainBoundaries.Count} standard rain input(s), {inputs.ControlRules.Count} control-rule period(s)");
        foreach (var period in run.ControlRulePeriods)
        {
            output.WriteLine($"  period {period.Type} {period.LinkId} {period.StartTime:yyyy-MM-dd HH:mm} -> {period.EndTime:yyyy-MM-dd HH:mm} = {period.Value.ToString(CultureInfo.InvariantCulture)}");
        }

        output.WriteLine($"Progress: {string.Join(" | ", run.Progress.Statuses)}");
        output.WriteLine($"Execution kept by the host: {record}");
        var directory = execution.RunDirectory;
        output.WriteLine($"Run directory {directory}:");
        // The files are sorted ordinally so the listing is the same on every platform. Relative
        // paths are padded to 40 characters and sizes right-aligned to 8.
        foreach (var file in Directory.GetFiles(directory, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
        {
            output.WriteLine($"  {Path.GetRelativePath(directory, file),-40} {new FileInfo(file).Length,8} bytes");
        }
    }

    private static void PrintResults(IList<HydraulicModelElementResults> results, TextWriter output)
    {
        output.WriteLine($"Results: {results.Count} series");
        // Series are sorted by type and then by element id, compared ordinally, so the output does
        // not depend on the order of the results.
        foreach (var result in results.OrderBy(r => r.Type).ThenBy(r => r.ModelElementId, StringComparer.Ordinal))
        {
            // An empty value prints as "-". Only the time of day is shown, and numbers use the
            // invariant culture.
            var values = result.Values.Select(v => $"{v.Time:HH:mm}={(v.IsEmpty ? "-" : v.Value.ToString(CultureInfo.InvariantCulture))}");
            output.WriteLine($"  {result.Type,-11} {result.ModelElementId,-16} {string.Join(" ", values)}");
        }
    }
}
