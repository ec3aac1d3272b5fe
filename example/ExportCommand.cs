/*
 * Exports the store's configuration to a folder after a model has been imported and its run inputs
 * loaded. Export first checks the arguments and that the model folder and input file exist. It
 * then fills the store through ImportCommands.ImportModel and RunInputs.Load, and has the export
 * manager write the files. Each path it returns is read back and previewed. Exit codes are 2 for
 * bad usage, 1 for a missing input or a failed load, and 0 otherwise.
 */
using FendaVia.Influx.Hosting;

namespace Hydra.Example;

/// <summary>
/// The host's configuration export: imports a model, loads its run inputs, then has the export
/// definitions the module registered write the stored configuration into a folder.
/// </summary>
public static class ExportCommand
{
    private const string Usage = "usage: export [--mages] MODEL_FOLDER RUN_INPUT_FILE OUT_FOLDER";

    /// <summary>How many lines of each written file are printed.</summary>
    private const int PrintedLines = 6;

    /// <summary>export [--mages] MODEL_FOLDER RUN_INPUT_FILE OUT_FOLDER.</summary>
    public static int Export(StandInHost host, string[] args, TextWriter output)
    {
        var magesV1 = args.Contains("--mages");
        // "--mages" may appear anywhere. What remains must be exactly three paths, and any other
        // "--" option is a usage error.
        var paths = args.Where(a => a != "--mages").ToArray();
        if (paths.Length != 3 || paths.Any(p => p.StartsWith("--", StringComparison.Ordinal)))
        {
            output.WriteLine(Usage);
            return 2;
        }

        var (modelFolder, runInputFile, outFolder) = (paths[0], paths[1], paths[2]);
        if (!Directory.Exists(modelFolder))
        {
            output.WriteLine($"The model folder '{modelFolder}' does not exist.");
            return 1;
        }

        if (!File.Exists(runInputFile))
        {
            output.WriteLine($"The run input file '{runInputFile}' does not exist.");
            return 1;
        }

        try
        {
            // Import and input loading share one handler. Only the four listed exception types are
            // reported as "Nothing exported"; any other propagates.
            var model = ImportCommands.ImportModel(host, ImportCommands.ModelNameOf(modelFolder), modelFolder, magesV1, output);
            RunInputs.Load(host, model, runInputFile);
        }
        catch (Exception e) when (e is FormatException or InvalidOperationException or IOException or NotSupportedException)
        {
            output.WriteLine($"Nothing exported: {e.Message}");
            return 1;
        }

        // Every entity in the store is exported, not only those of the model just imported.
        var entities = host.EntityStore.All;
        output.WriteLine($"== Export of the configuration ({entities.Count} entities) into {Path.GetFullPath(outFolder)}");
        foreach (var path in host.ExportManager.ExportToFolder(entities, outFolder))
        {
            var lines = File.ReadAllLines(path);
            output.WriteLine($"{Path.GetFileName(path)}: {lines.Length} line(s)");
            foreach (var line in lines.Take(PrintedLines))
            {
                output.WriteLine($"  {line}");
            }

            // A file of 10 lines prints its first 6, then "... (4 more)".
            if (lines.Length > PrintedLines)
            {
                output.WriteLine($"  ... ({lines.Length - PrintedLines} more)");
            }
        }

        return 0;
    }
}
