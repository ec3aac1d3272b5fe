/*
 * Drives the import and synchronisation of HydraModel entities from command-line arguments. Both
 * commands parse options with TryParse, then FindOrCreateModel looks the model up by name in the
 * entity store and sets its folder, format flag and projection. Import runs the import service
 * registered under "Hydra" once for each folder argument and reports the changes recorded in the
 * import context. Synchronize repoints one model at each folder in turn and calls
 * SynchronizeAsync. Before each step the whole store is snapshotted by id, so that deleted
 * entities can still be described once they are gone. The first failure stops the command with
 * exit code 1.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using FendaVia.Em2s;
using FendaVia.Influx.Configuration;
using FendaVia.Influx.Hosting;
using FendaVia.Influx.Hydra.Entities;
using FendaVia.Influx.Model.Hydraulic;
using FendaVia.Influx.Package.Configuration;
using FendaVia.Influx.Spatial;
using HydraNetworkElementExtendedPropertiesExtensions = FendaVia.Influx.Hydra.Project.HydraNetworkElementExtendedPropertiesExtensions;

namespace Hydra.Example;

/// <summary>
/// The host's part of an import: a user creates a HydraModel (name, folder, projection, format) and asks the
/// host to update it from its folder (the import service registered under "Hydra"), or to synchronise it
/// (HydraModel.SynchronizeAsync, the asset connector).
/// </summary>
public static class ImportCommands
{
    /// <summary>The projection of the sample folders' coordinates (Lambert-93).</summary>
    public const string DefaultProjection = "EPSG:2154";

    private const string Usage = "usage: import [--mages] [--projection EPSG:CODE] [NAME=]FOLDER ... | sync [--mages] [--projection EPSG:CODE] FOLDER [FOLDER2]";

    /// <summary>
    /// import [--mages] [--projection EPSG:CODE] [NAME=]FOLDER ...: imports each folder into the model NAME
    /// (default: the folder's name made a valid model name); a name given again imports into the same model.
    /// </summary>
    public static int Import(StandInHost host, string[] args, TextWriter output)
    {
        // A command that names no folder is a usage error, the same as an unknown option.
        if (!TryParse(args, out var magesV1, out var projection, out var folders) || folders.Count == 0)
        {
            output.WriteLine(Usage);
            return 2;
        }

        foreach (var argument in folders)
        {
            // Only an '=' after the first character splits a name from a folder: "North=data/n"
            // imports data/n into the model North. An argument such as "=data" is taken whole as
            // the folder.
            var separator = argument.IndexOf('=');
            var folder = separator > 0 ? argument[(separator + 1)..] : argument;
            var name = separator > 0 ? argument[..separator] : ModelNameOf(folder);
            if (!Directory.Exists(folder))
            {
                output.WriteLine($"The model folder '{folder}' does not exist.");
                return 1;
            }

            output.WriteLine($"== Import of {Path.GetFullPath(folder)} into the model {name} ({(magesV1 ? "MagesV1" : "standard")} format, {projection})");
            // The snapshot must be taken before the import so that PrintChanges can still name the
            // entities the import deletes.
            var before = host.EntityStore.All.ToDictionary(e => e.Id);
            ImportContext context;
            HydraModel model;
            try
            {
                context = ImportFolder(host, name, folder, magesV1, projection, out model, output);
            }
            catch (Exception e) when (e is InvalidOperationException or IOException or NotSupportedException)
            {
                // The module stops an import on some bad values (e.g. an unknown valve mode): nothing is saved.
                output.WriteLine($"The import of {folder} failed: {e.Message}");
                // Folders handled earlier in the loop have already been imported and are not
                // rolled back.
                return 1;
            }

            PrintModel(host, model, output);
            // The deleted ids are materialised because PrintChanges takes an IReadOnlyList.
            PrintChanges(context.GetAddedEntities(), context.GetUpdatedEntities(), context.GetDeletedEntities().ToList(), before, output);
            output.WriteLine();
        }

        // The hierarchy is printed once, after all folders, so it reflects every import.
        ConfiguratorCommand.PrintHierarchy(host, output);
        return 0;
    }

    /// <summary>
    /// sync [--mages] [--projection EPSG:CODE] FOLDER [FOLDER2]: creates the model of FOLDER and synchronises it
    /// (HydraModel.SynchronizeAsync); with FOLDER2, points the model at FOLDER2 and synchronises again.
    /// </summary>
    public static int Synchronize(StandInHost host, string[] args, TextWriter output)
    {
        // The command accepts one or two folders.
        if (!TryParse(args, out var magesV1, out var projection, out var folders) || folders.Count is 0 or > 2)
        {
            output.WriteLine(Usage);
            return 2;
        }

        // Every folder is checked before any synchronisation starts, so a wrong second folder
        // stops the command before the first one is used.
        var missing = folders.FirstOrDefault(f => !Directory.Exists(f));
        if (missing != null)
        {
            output.WriteLine($"The model folder '{missing}' does not exist.");
            return 1;
        }

        // The model takes its name from the first folder. The same entity is reused for the second
        // folder, so the second pass synchronises it against new content.
        var model = FindOrCreateModel(host, ModelNameOf(folders[0]), folders[0], magesV1, projection);
        foreach (var folder in folders)
        {
            // On the first pass this sets the same path that FindOrCreateModel already set.
            model.ModelFolder = Path.GetFullPath(folder);
            output.WriteLine($"== Synchronisation of the model {model.Name} from {model.ModelFolder} ({(magesV1 ? "MagesV1" : "standard")} format, {projection})");
            var before = host.EntityStore.All.ToDictionary(e => e.Id);
            AssetProviderSynchronizationResult result;
            try
            {
                // The asynchronous synchronisation is awaited synchronously, because the command
                // returns an exit code.
                result = model.SynchronizeAsync(new AssetConnectorContext()).GetAwaiter().GetResult();
            }
            catch (Exception e) when (e is InvalidOperationException or IOException or NotSupportedException)
            {
                output.WriteLine($"The synchronisation from {folder} failed: {e.Message}");
                return 1;
            }

            // Here the changes are printed before the model, the reverse of the order in Import.
            PrintChanges(result.AddedEntities, result.UpdatedEntities, result.DeletedEntities, before, output);
            PrintModel(host, model, output);
            output.WriteLine();
        }

        return 0;
    }

    /// <summary>
    /// Creates the HydraModel <paramref name="name"/> in the host's store (or takes the one of that name
    /// already there, and points it at <paramref name="folder"/>), then has the host update it from its folder
    /// through the import service registered under "Hydra". The import report goes to <paramref name="output"/>.
    /// </summary>
    public static HydraModel ImportModel(StandInHost host, string name, string folder, bool magesV1, TextWriter output, string projection = DefaultProjection)
    {
        // The import context is dropped; callers get only the model, and the projection defaults
        // to Lambert-93.
        ImportFolder(host, name, folder, magesV1, projection, out var model, output);
        return model;
    }

    /// <summary>The folder's name made a valid model name (a letter first, then letters, digits and underscores).</summary>
    public static string ModelNameOf(string folder)
    {
        // The path is made absolute and its trailing separator trimmed so that GetFileName returns
        // the last folder's name. Any character outside ASCII letters, digits and '_' becomes '_',
        // so "my-model" gives "my_model".
        var name = Regex.Replace(Path.GetFileName(Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar)), "[^a-zA-Z0-9_]", "_");
        // A name that does not start with an ASCII letter gets an "M" prefix: "7 seas" becomes
        // "M7_seas", and an empty name becomes "M".
        return name.Length > 0 && char.IsAsciiLetter(name[0]) ? name : "M" + name;
    }

    private static ImportContext ImportFolder(StandInHost host, string name, string folder, bool magesV1, string projection, out HydraModel model, TextWriter output)
    {
        model = FindOrCreateModel(host, name, folder, magesV1, projection);
        var context = host.CreateImportContext();
        host.CreateImportService("Hydra").Update(context, model.Id, null);
        foreach (var message in context.Messages)
        {
            // With a null writer the report is skipped. A null message prints a placeholder
            // instead of an empty line.
            output?.WriteLine(message ?? "(no import report)");
        }

        return context;
    }

    private static HydraModel FindOrCreateModel(StandInHost host, string name, string folder, bool magesV1, string projection)
    {
        // Models are matched by exact name, and the first match is taken, so an existing model of
        // that name is updated rather than duplicated.
        var model = host.EntityStore.GetAll<HydraModel>().FirstOrDefault(m => m.Name == name);
        if (model == null)
        {
            // The executable profile is set only when the model is created; an existing model
            // keeps its own profile.
            model = new HydraModel { Name = name, ExecutableProfileName = "Hydra" };
            host.EntityStore.Add(model);
        }

        // Folder, format and projection are overwritten even on an existing model, so the latest
        // command's options win.
        model.ModelFolder = Path.GetFullPath(folder);
        model.MagesV1Model = magesV1;
        model.Projection = new ProjectionSystem(projection);
        return model;
    }

    private static bool TryParse(string[] args, out bool magesV1, out string projection, out List<string> folders)
    {
        magesV1 = false;
        projection = DefaultProjection;
        folders = new List<string>();
        for (var i = 0; i < args.Length; i++)
        {
            switch (args[i])
            {
                case "--mages":
                    magesV1 = true;
                    break;
                // When "--projection" is the last argument, the guard fails and it falls to the
                // default case. There it starts with "--", so parsing fails and the usage is
                // printed.
                case "--projection" when i + 1 < args.Length:
                    // The pre-increment consumes the value. It is not checked, so "--projection
                    // --mages" takes "--mages" as the projection.
                    projection = args[++i];
                    break;
                default:
                    // Any unknown "--" option fails the whole parse rather than being taken as a
                    // folder.
                    if (args[i].StartsWith("--", StringComparison.Ordinal))
                    {
                        return false;
                    }

                    folders.Add(args[i]);
                    break;
            }
        }

        return true;
    }

    private static void PrintModel(StandInHost host, HydraModel model, TextWriter output)
    {
        var structure = model.ModelStructure;
        // A model without a structure prints zero counts and skips the listings.
        output.WriteLine($"Stored in the model {model.Name}: {structure?.Nodes.Count ?? 0} nodes, {structure?.Links.Count ?? 0} links, {structure?.Catchments.Count ?? 0} catchments");
        if (structure != null)
        {
            output.WriteLine("Nodes:");
            foreach (var node in structure.Nodes)
            {
                // F formats in the invariant culture, so decimals print with '.' whatever the
                // machine's culture.
                output.WriteLine(F($"  {node.Id} {node.Type} ground {node.GroundElevation} at {node.Location}{Properties(node)}"));
            }

            output.WriteLine("Links:");
            foreach (var link in structure.Links)
            {
                output.WriteLine(F($"  {link.Id} {link.Type} {End(link.UpstreamNode, link.UpstreamNodeId)} -> {End(link.DownstreamNode, link.DownstreamNodeId)} length {link.Length} invert {link.UpstreamInvert}/{link.DownstreamInvert} roof {link.UpstreamRoof}/{link.DownstreamRoof} volume {link.Volume}{Properties(link)}"));
            }

            if (structure.Catchments.Count > 0)
            {
                output.WriteLine("Catchments:");
                foreach (var catchment in structure.Catchments)
                {
                    output.WriteLine($"  {catchment.Id} at {catchment.Location}{Properties(catchment)}");
                }
            }
        }

        // Only equipment whose ModelId matches this model is listed, sorted by type name and then
        // by name so the output is stable.
        var equipments = host.EntityStore.GetAll<ModelEquipment>().Where(e => e.ModelId == model.Id).OrderBy(e => e.GetType().Name).ThenBy(e => e.Name).ToList();
        output.WriteLine($"Equipment ({equipments.Count}):");
        equipments.ForEach(e => output.WriteLine("  " + Describe(e)));
    }

    private static void PrintChanges(IEnumerable<EntityBase> added, IEnumerable<EntityBase> updated, IReadOnlyList<Guid> deleted, IDictionary<Guid, EntityBase> before, TextWriter output)
    {
        var addedList = added.ToList();
        var updatedList = updated.ToList();
        output.WriteLine($"Added {addedList.Count}, updated {updatedList.Count}, deleted {deleted.Count} entities");
        addedList.ForEach(e => output.WriteLine("  added   " + Describe(e)));
        updatedList.ForEach(e => output.WriteLine("  updated " + Describe(e)));
        foreach (var id in deleted)
        {
            // A deleted entity is described from the snapshot taken before the step. If it is not
            // there, its raw id is printed.
            output.WriteLine("  deleted " + (before.TryGetValue(id, out var entity) ? Describe(entity) : id.ToString()));
        }
    }

    private static string Describe(EntityBase entity)
    {
        // The switch takes the first arm whose type matches. Entities of any other type get only
        // their type name, name and, for equipment, external id.
        var fields = entity switch
        {
            HydraValve v => F($" type {v.Type} width {v.Width} height {v.Height} invert {v.Invert} roof {v.Roof}"),
            ModelStorageTank t => F($" invert {t.InvertElevation} ground {t.GroundElevation} roof {t.RoofElevation} max volume {t.MaxVolume}"),
            ModelBranch b => F($" links [{string.Join(", ", b.LinksConfiguration)}] maximum storage volume {b.MaximumStorageVolume}"),
            HydraModel m => $" folder {m.ModelFolder}",
            _ => string.Empty,
        };
        var externalId = entity is ModelEquipment equipment ? $" (external id {equipment.ExternalId})" : string.Empty;
        return $"{entity.GetType().Name} {entity.Name}{externalId}{fields}";
    }

    /// <summary>
    /// An unresolved link end shows the stored id, for example "(no node N7)".
    /// </summary>
    private static string End(Node node, string id) => node?.Id ?? $"(no node {id})";

    private static string Properties(NetworkElement element)
    {
        // The sub-model property is left out, and every "Hydra_" in a key is removed, so
        // "Hydra_Slope" prints as "Slope=…".
        var properties = element.ExtendedProperties
            .Where(p => p.Key != HydraNetworkElementExtendedPropertiesExtensions.ExtendedPropertyHydraSubModel)
            .Select(p => $"{p.Key.Replace("Hydra_", string.Empty)}={p.Value}");
        // The brackets are always printed, so an element without properties ends with " []".
        return $" [{string.Join(", ", properties)}]";
    }

    private static string F(FormattableString text) => text.ToString(CultureInfo.InvariantCulture);
}
