/*
 * Loads a model and its plant file (and optionally run inputs), then saves, validates,
 * auto-configures and prints what each step found or changed, returning 0, 1 or 2 as an exit code.
 * Before saving and before auto-configuring, the time-series quantities of the configuration are
 * snapshotted, and the snapshot is compared again afterwards. PrintChanges then reports every
 * value that differs. The constraint comparison is printed between validation and
 * auto-configuration, so it shows values as they stood before any auto-configurator ran.
 */
using System.Globalization;
using System.Reflection;
using System.Runtime.Serialization;
using FendaVia.Em2s;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Influx.Entities;
using FendaVia.Influx.Hosting;
using FendaVia.Influx.Hydra.Entities;
using FendaVia.Influx.Model.Hydraulic;

namespace Hydra.Example;

/// <summary>
/// The host's part of a configuration check: imports a model, loads the plant file (and the run inputs),
/// saves every entity through the host's save hook, validates the configuration version (each entity's
/// validation and the registered validators), runs the auto-configurators and prints what each step found
/// or changed.
/// </summary>
public static class ValidateCommand
{
    /// <summary>
    /// Printed whenever the command line is rejected.
    /// </summary>
    public const string Usage = "validate [--mages] [--name NAME] <model folder> <plant file> [<run input file>]";

    /// <summary>Returns 0 when the validation finds no error, 1 when it finds some, 2 on a bad command line.</summary>
    public static int Validate(StandInHost host, string[] args, TextWriter output)
    {
        var magesV1 = false;
        string name = null;
        var files = new List<string>();
        // Any token that is not a known option goes to files. "--name" takes the next token only
        // when one exists, so a trailing "--name" lands in files and is rejected below.
        for (var i = 0; i < args.Length; i++)
        {
            switch (args[i])
            {
                case "--mages":
                    magesV1 = true;
                    break;
                case "--name" when i + 1 < args.Length:
                    name = args[++i];
                    break;
                default:
                    files.Add(args[i]);
                    break;
            }
        }

        // A model folder and a plant file are required, with at most one run input file. An
        // unknown option such as "--x", or a dangling "--name", leaves a "--" token in files and
        // gives usage and 2.
        if (files.Count is < 2 or > 3 || files.Any(f => f.StartsWith("--")))
        {
            output.WriteLine($"Usage: {Usage}");
            return 2;
        }

        var folder = Path.GetFullPath(files[0]);
        // TrimEnd keeps a trailing separator from yielding an empty name: "models/Basin/" gives
        // the name "Basin".
        name ??= Path.GetFileName(folder.TrimEnd(Path.DirectorySeparatorChar));

        // Sits outside the try below, so import failures are not turned into exit code 2.
        var model = LoadModel(host, name, folder, magesV1, output);
        try
        {
            var plant = PlantFile.Load(host, model, files[1]);
            output.WriteLine($"Plant file {files[1]}: {plant.Gates.Count} gate(s), {plant.Constraints.EquipmentConstraintHydraulicSingleElementRulesMapping.Count} equipment constraint(s).");
            // Run inputs are read only when the model has a ModelStructure; otherwise only a
            // notice is printed.
            if (files.Count == 3 && model.ModelStructure == null)
            {
                output.WriteLine($"Run inputs {files[2]} not read: they name elements of an imported model.");
            }
            else if (files.Count == 3)
            {
                var run = RunInputs.Load(host, model, files[2]);
                output.WriteLine($"Run inputs {files[2]}: {run.GetType().Name} '{run.Name}'.");
            }
        }
        catch (Exception e) when (e is InvalidDataException or FormatException or IOException)
        {
            // Only these three exception types map to exit code 2; any other exception propagates.
            output.WriteLine($"Error: {e.Message}");
            return 2;
        }

        // Save: the host saves each entity through its save hook.
        var before = Snapshot(host);
        // Taken after the plant file and run inputs are loaded, so the entities they add are saved
        // too.
        var entities = host.EntityStore.All;
        foreach (var entity in entities)
        {
            host.SaveEntity(entity);
        }

        output.WriteLine($"Saved {entities.Count} entities.");
        PrintChanges(output, "Save", before, Snapshot(host));

        // Validation: every entity of the configuration version, then every registered validator.
        var validation = host.ValidateConfiguration();
        output.WriteLine($"Validation: {validation.Errors.Count()} error(s), {validation.Warnings.Count()} warning(s).");
        foreach (var message in validation.Messages)
        {
            // Describe prints "(configuration)" for messages that belong to no entity.
            output.WriteLine($"  {message.Severity}\t{Describe(message.Entity)}\t{message.Text}");
        }

        PrintConstraints(host, model, output);

        // Auto-configuration.
        before = Snapshot(host);
        var autoConfiguration = host.RunAutoConfigurators();
        output.WriteLine($"Auto-configuration: {autoConfiguration.UpdatedEntities.Count} entity(ies) updated.");
        PrintChanges(output, "Auto-configuration", before, Snapshot(host));

        // The exit code depends on validation alone; auto-configuration results do not change it.
        return validation.HasErrors ? 1 : 0;
    }

    /// <summary>Imports the model from its folder; a folder that does not exist gives the model configured without an import.</summary>
    private static HydraModel LoadModel(StandInHost host, string name, string folder, bool magesV1, TextWriter output)
    {
        if (Directory.Exists(folder))
        {
            return ImportCommands.ImportModel(host, name, folder, magesV1, output);
        }

        output.WriteLine($"Model folder {folder} not found: the model '{name}' is configured without an import.");
        // Added to the entity store so that saving, validation and the snapshots see this model
        // like an imported one.
        var model = new HydraModel { Name = name, ModelFolder = folder, MagesV1Model = magesV1, ExecutableProfileName = "Hydra" };
        host.EntityStore.Add(model);
        return model;
    }

    /// <summary>What the validator compares for each equipment constraint of the model: valve value / gate value.</summary>
    private static void PrintConstraints(StandInHost host, HydraModel model, TextWriter output)
    {
        var valves = host.EntityStore.GetAll<HydraValve>();
        var gates = host.EntityStore.GetAll<RectangularGate>();
        // Only constraint sets whose ModelId matches this model are printed.
        foreach (var constraints in host.EntityStore.GetAll<EquipmentConstraints>().Where(c => c.ModelId == model.Id))
        {
            output.WriteLine($"Equipment constraints '{constraints.Name}' (Hydra valve / plant gate):");
            foreach (var mapping in constraints.EquipmentConstraintHydraulicSingleElementRulesMapping)
            {
                // When several valves share an ExternalId, or several gates a mnemonic, the first
                // one found is used.
                var valve = valves.FirstOrDefault(v => v.ExternalId == mapping.ModelEntityIdentifier);
                var gate = gates.FirstOrDefault(g => g.Mnemonic == mapping.PlantEntityMnemonic);
                // The missing-valve case is tested first, so when both are missing only the valve
                // is reported.
                var line = (valve, gate) switch
                {
                    (null, _) => "not compared: no Hydra valve of that id",
                    (_, null) => "not compared: no plant gate of that mnemonic",
                    _ => $"invert {Format(valve.Invert)}/{Format(gate.LowInvert)}, roof {Format(valve.Roof)}/{Format(gate.OrificeHeight)}, "
                         + $"opening {valve.Type}/{gate.OpeningDirection}, 100% open {Format(valve.HundredPercentOpenPosition)}/{Format(gate.HundredPercentOpenPosition)}, "
                         + $"0% open {Format(valve.ZeroPercentOpenPosition)}/{Format(gate.ZeroPercentOpenPosition)}",
                };
                output.WriteLine($"  {mapping.ModelEntityIdentifier} -> {mapping.PlantEntityMnemonic}: {line}");
            }
        }
    }

    /// <summary>The quantity of each time series an entity references (and whether a model saves its volume results).</summary>
    private static Dictionary<(EntityBase Entity, string What), string> Snapshot(StandInHost host)
    {
        var snapshot = new Dictionary<(EntityBase, string), string>();
        // The series themselves are excluded; only the entities that reference them are recorded.
        foreach (var entity in host.GetConfigurationEntities().Where(e => e is not TimeSeriesBase))
        {
            foreach (var property in ReflectionTools.GetProperties(entity.GetType()).Where(p => ReflectionTools.IsReference(p.PropertyType)))
            {
                var reference = (IEntityReference)property.GetValue(entity);
                // A null reference yields a null EntityType, which IsAssignableFrom rejects, so
                // unset references are not recorded.
                if (typeof(TimeSeriesBase).IsAssignableFrom(reference?.EntityType))
                {
                    var series = (TimeSeriesBase)reference.Instance;
                    // The label uses the DataMember name when the property has one, for example
                    // "Inflow quantity".
                    var what = $"{property.GetCustomAttribute<DataMemberAttribute>()?.Name ?? property.Name} quantity";
                    // A reference of series type with no instance records "(no series)"; a series
                    // with no quantity records "(not set)".
                    snapshot[(entity, what)] = series is null ? "(no series)" : series.Quantity?.Name ?? "(not set)";
                }
            }

            // Matches only hydraulic models whose SaveOptions and ModelResultOption are both set.
            if (entity is HydraulicModel { SaveOptions.ModelResultOption: { } option })
            {
                snapshot[(entity, "volume results saved")] = option.SaveVolumeResults ? "yes" : "no";
            }
        }

        return snapshot;
    }

    private static void PrintChanges(TextWriter output, string step, Dictionary<(EntityBase Entity, string What), string> before, Dictionary<(EntityBase Entity, string What), string> after)
    {
        // Only keys present after the step are walked, so an entry that disappears is not
        // reported. A new key prints as "(none) -> value".
        foreach (var (key, value) in after)
        {
            var old = before.GetValueOrDefault(key, "(none)");
            if (old != value)
            {
                output.WriteLine($"  {step} changed {Describe(key.Entity)}: {key.What} {old} -> {value}");
            }
        }
    }

    private static string Describe(EntityBase entity) => entity is null ? "(configuration)" : $"{entity.GetType().Name} '{entity}'";

    /// <summary>
    /// The invariant culture keeps "." as the decimal separator whatever the locale, so 12.5 prints
    /// "12.5". A missing value prints "-".
    /// </summary>
    private static string Format(double? value) => value?.ToString(CultureInfo.InvariantCulture) ?? "-";
}
