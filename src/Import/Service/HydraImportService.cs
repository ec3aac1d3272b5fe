/*
 * Imports a Hydra model from its folder of CSV files. Import runs the readers for the model's
 * format into one shared HydraModelImport. It then converts pumps, storage tanks, valves, weirs
 * and branches into model equipment and builds the hydraulic structure from the imported nodes,
 * links and catchments. The per-type count of converted equipment is reported as it goes.
 */
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using FendaVia.Influx.Hydra.Configuration;
using FendaVia.Influx.Hydra.Project;
using FendaVia.Influx.Model.Hydraulic;

namespace FendaVia.Influx.Hydra.Import.Service;

public class HydraImportService : IHydraModelImportService
{
    private static readonly TraceSource Trace = Consts.CreateTraceSource();
    private readonly IHydraCsvReaderProvider fileReaderProvider;
    private readonly IHydraCsvReaderProviderMagesV1 fileReaderProviderMagesV1;
    private readonly IHydraImportReportService reportingService;

    public HydraImportService(IHydraImportReportService reportingService, IHydraCsvReaderProvider readerProvider,
        IHydraCsvReaderProviderMagesV1 readerProviderMagesV1)
    {
        fileReaderProvider = readerProvider;
        this.reportingService = reportingService;
        fileReaderProviderMagesV1 = readerProviderMagesV1;
    }

    public HydraModelImportResult Import(HydraModelImportContext context)
    {
        // Conversion and structure building both read from this one import object, so every reader
        // must run first.
        var modelObjects = ImportModelObjects(context);
        var modelEntities = ConvertHydraObjectToModelEntities(context, modelObjects);

        return new HydraModelImportResult(
            modelEntities,
            BuildHydraulicModelStructure(modelObjects));
    }

    private HydraulicModelStructure BuildHydraulicModelStructure(HydraModelImport import)
    {
        var structure = new HydraulicModelStructure();

        foreach (var link in import.Links)
        {
            // The readers fill UpstreamNodeId / DownstreamNodeId; the link gets the matching node
            // object, or null when no node matches, and duplicate ids throw.
            link.UpstreamNode = import.Nodes.SingleOrDefault(n => n.Id.Equals(link.UpstreamNodeId));
            link.DownstreamNode = import.Nodes.SingleOrDefault(n => n.Id.Equals(link.DownstreamNodeId));
        }

        // The structure gets array copies of the lists, taken after every link has been resolved.
        structure.SetModel(import.Nodes.ToArray(), import.Links.ToArray(), import.Catchments.ToArray());

        return structure;
    }

    /// <summary>
    ///     Import all Hydra objects, the result is a <see cref="HydraModelImport" />
    /// </summary>
    private HydraModelImport ImportModelObjects(HydraModelImportContext context)
    {
        // Only .csv files directly inside the model folder are found, not those in subfolders;
        // every reader gets the full list.
        var fileInfos = Directory.GetFiles(context.Model.ModelFolder, "*.csv")
            .Select(path => new FileInfo(path))
            .ToArray();

        var import = new HydraModelImport();

        // The flag picks exactly one set of readers. Each reader in turn adds its objects to the
        // same import instance.
        if (context.Model.MagesV1Model)
        {
            Trace.TraceInformation("Use MagesV1 format for import.");
            foreach (var reader in fileReaderProviderMagesV1.GetAllReaders())
            {
                reader.Process(fileInfos, import, context.Model.Projection);
            }
        }
        else
        {
            Trace.TraceInformation("Use standard format for import.");
            foreach (var reader in fileReaderProvider.GetAllReaders())
            {
                reader.Process(fileInfos, import, context.Model.Projection);
            }
        }

        return import;
    }

    //------------------
    // Convert Hydra object to model entity
    //------------------

    /// <summary>
    ///     Convert all Hydra object to entities
    /// </summary>
    private IEnumerable<ModelEquipment> ConvertHydraObjectToModelEntities(HydraModelImportContext context,
        HydraModelImport modelObjects)
    {
        var entities = new List<ModelEquipment>();

        // Branches come last in the combined list and, unlike the other types, are not passed
        // through Filter, so every branch is kept whatever ExternalModelIds holds.
        entities.AddRange(ConvertPumps(context, modelObjects));
        entities.AddRange(ConvertStorageTanks(context, modelObjects));
        entities.AddRange(ConvertValves(context, modelObjects));
        entities.AddRange(ConvertWeirs(context, modelObjects));
        entities.AddRange(ConvertBranches(context, modelObjects));

        return entities;
    }

    /// <summary>
    ///     Convert all Branches from Hydra objects
    /// </summary>
    private IEnumerable<ModelEquipment> ConvertBranches(HydraModelImportContext context,
        HydraModelImport modelObjects)
    {
        var converter =
            HydraEquipmentConverter<HydraBranch, Entities.HydraBranch>.Create(context.Model, modelObjects);
        // The converter keeps only the first target for each source property, so the Id-to-Name
        // pair is dropped; Process already sets Name from Id, so branch names are unaffected.
        // LinksConfiguration is copied element by element into the entity's own collection.
        var branches = converter
            .Add(e => e.Id, e => e.ExternalId)
            .Add(e => e.Id, e => e.Name)
            .Add(e => e.LinksConfiguration, e => e.LinksConfiguration)
            .Process();

        // Process returns a List, so the volumes set here stay on the same branch objects that are
        // counted and returned.
        FillMaximumStorageVolume(branches, modelObjects);

        Report(HydraImportReportMetric.ValidBranch, branches.Count());

        return branches;
    }

    /// <summary>
    ///     Convert all Pumps from Hydra objects
    /// </summary>
    private IEnumerable<ModelEquipment> ConvertPumps(HydraModelImportContext context, HydraModelImport modelObjects)
    {
        var converter = HydraEquipmentConverter<HydraPump, Entities.HydraPump>.Create(context.Model, modelObjects);
        var pumps = converter
            .Add(e => e.Id, e => e.ExternalId)
            .Add(e => e.Id, e => e.Name)
            .Process();

        // Filter may return a deferred query, which Count and the caller's AddRange each enumerate
        // over the converted list.
        var filteredPumps = Filter(pumps, context.Model.ExternalModelIds);

        Report(HydraImportReportMetric.ValidPump, filteredPumps.Count());

        return filteredPumps;
    }

    /// <summary>
    ///     Convert all StorageTanks from Hydra objects
    /// </summary>
    private IEnumerable<ModelEquipment> ConvertStorageTanks(HydraModelImportContext context,
        HydraModelImport modelObjects)
    {
        var converter =
            HydraEquipmentConverter<HydraStorageTank, Entities.HydraStorageTank>.Create(context.Model, modelObjects);
        // The elevation and volume pairs are only copied when the CSV value is not null.
        var storageTanks = converter
            .Add(e => e.Id, e => e.ExternalId)
            .Add(e => e.Id, e => e.Name)
            .Add(e => e.InvertElevation, e => e.InvertElevation)
            .Add(e => e.GroundElevation, e => e.GroundElevation)
            .Add(e => e.RoofElevation, e => e.RoofElevation)
            .Add(e => e.MaxVolume, e => e.MaxVolume)
            .Process();

        var filteredStorageTanks = Filter(storageTanks, context.Model.ExternalModelIds);

        Report(HydraImportReportMetric.ValidStorageTank, filteredStorageTanks.Count());

        return filteredStorageTanks;
    }

    /// <summary>
    ///     Convert all Valves from Hydra objects
    /// </summary>
    private IEnumerable<ModelEquipment> ConvertValves(HydraModelImportContext context, HydraModelImport modelObjects)
    {
        var converter = HydraEquipmentConverter<HydraValve, Entities.HydraValve>.Create(context.Model, modelObjects);
        // The Hydra ValveType value is written to the entity's Type property.
        var valves = converter
            .Add(e => e.Id, e => e.ExternalId)
            .Add(e => e.Id, e => e.Name)
            .Add(e => e.Height, e => e.Height)
            .Add(e => e.Width, e => e.Width)
            .Add(e => e.ValveType, e => e.Type)
            .Add(e => e.Roof, e => e.Roof)
            .Add(e => e.Invert, e => e.Invert)
            .Process();

        var filteredValves = Filter(valves, context.Model.ExternalModelIds);

        Report(HydraImportReportMetric.ValidValve, filteredValves.Count());

        return filteredValves;
    }

    /// <summary>
    ///     Convert all Weirs from Hydra objects
    /// </summary>
    private IEnumerable<ModelEquipment> ConvertWeirs(HydraModelImportContext context, HydraModelImport modelObjects)
    {
        var converter = HydraEquipmentConverter<HydraWeir, Entities.HydraWeir>.Create(context.Model, modelObjects);
        var weirs = converter
            .Add(e => e.Id, e => e.ExternalId)
            .Add(e => e.Id, e => e.Name)
            .Process();

        var filteredWeirs = Filter(weirs, context.Model.ExternalModelIds);

        Report(HydraImportReportMetric.ValidWeir, filteredWeirs.Count());

        return filteredWeirs;
    }

    /// <summary>
    /// The enum name, produced by the "g" format, is used as the metric key.
    /// </summary>
    private void Report(HydraImportReportMetric metricKey, int count)
    {
        reportingService.Report(metricKey.ToString("g"), count);
    }

    /// <summary>
    ///     Filter equipments, so that only equipments for selected external ids are returned.
    /// </summary>
    /// <param name="equipments">the equipments</param>
    /// <param name="externalModelIds">The external model ids</param>
    /// <returns>the filtered equipments</returns>
    private IEnumerable<T> Filter<T>(IEnumerable<T> equipments, IEnumerable<string> externalModelIds)
        where T : ModelEquipment
    {
        // A null or empty id list turns filtering off, so all equipment is returned.
        if (externalModelIds != null && externalModelIds.Any())
        {
            // Only equipment whose ExternalId appears in the list is kept. For example, ids {P1}
            // keep P1 and drop P2.
            return equipments.Where(e => externalModelIds.Contains(e.ExternalId));
        }

        return equipments;
    }

    private void FillMaximumStorageVolume(IEnumerable<Entities.HydraBranch> filteredBranches, HydraModelImport modelObjects)
    {
        // With no branches or no imported links, branches keep their current MaximumStorageVolume.
        if (filteredBranches == null || modelObjects?.Links == null) return;

        foreach (var branch in filteredBranches)
        {
            // A link belongs to a branch when its Id is listed in the branch's LinksConfiguration,
            // which must not be null here.
            var links = modelObjects.Links.Where(link => branch.LinksConfiguration.Contains(link.Id));
            // Volumes of all matching links are summed. For example, two listed links with volumes
            // 10 and 5 give 15, and a branch with no matching links gets 0.
            branch.MaximumStorageVolume = links.Sum(l => l.Volume);
        }
    }
}
