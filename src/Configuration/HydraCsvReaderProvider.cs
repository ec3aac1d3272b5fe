namespace FendaVia.Influx.Hydra.Configuration;

using System;
using System.Collections.Generic;
using System.Linq;
using FendaVia.Influx.Hydra.Project;

/// <summary>
/// Registry of the standard-format CSV readers, grouped by element kind. Default readers are
/// created on the first call to GetAllReaders, so readers registered before that call sit in front
/// of the defaults in their group.
/// </summary>
/// <remarks>
/// A reader takes the files whose name (ignoring case) is registered for it, and reads their columns
/// at the positions of the registered header: the header line of the file is skipped, not read. Files
/// of the default set (one per reader, in the model folder):
/// Sections.csv, Noeuds.csv, ConduitesParametriques.csv, ConduitesParametriquesOp.csv,
/// ConduitesSansPression.csv, Pompes.csv, GroupesPompes.csv, Bassins.csv, Deversoirs.csv,
/// Vannes.csv, VannesS.csv, VannesRG.csv, VannesRGB.csv. The standard format has no catchment file.
/// </remarks>
public class HydraCsvReaderProvider : IHydraCsvReaderProvider
{
    private const string BaseColumns = "Modele;Element;Identifiant";
    private const string LinkColumns = BaseColumns + ";Noeud amont;Noeud aval";

    private readonly IList<HydraObjectCsvReader> nodeReaders;
    private readonly IList<HydraObjectCsvReader> linkReaders;
    private readonly IList<HydraObjectCsvReader> equipmentReaders;
    private readonly IList<HydraObjectCsvReader> branchReaders;
    private readonly IHydraImportReportService reportingService;
    private readonly IHydraNormalizationService normalizationService;

    /// <summary>
    /// Set only after every default reader has been registered.
    /// </summary>
    private bool isInitialized;
    private HydraSectionCsvReader sectionReader;

    public HydraCsvReaderProvider(IHydraImportReportService reportingService, IHydraNormalizationService normalizationService)
    {
        ValidationHelper.IsNotNull(reportingService);
        ValidationHelper.IsNotNull(normalizationService);
        this.reportingService = reportingService;
        this.normalizationService = normalizationService;

        this.nodeReaders = new List<HydraObjectCsvReader>();
        this.linkReaders = new List<HydraObjectCsvReader>();
        this.equipmentReaders = new List<HydraObjectCsvReader>();
        this.branchReaders = new List<HydraObjectCsvReader>();
    }

    /// <summary>
    /// Creates the reader through Activator.CreateInstance, so T needs a public constructor taking
    /// (IList&lt;FileHeader&gt;, IHydraImportReportService, IHydraNormalizationService). Only one
    /// reader of each type is allowed per group.
    /// </summary>
    public void RegisterReader<T>(HydraReaderType type, IList<FileHeader> fileHeaders)
        where T : HydraObjectCsvReader
    {
        ValidationHelper.IsNotNull(fileHeaders);
        if (fileHeaders.Count == 0)
        {
            throw new InvalidOperationException("At least one file header must be provided.");
        }

        var targetReaders = type switch
        {
            HydraReaderType.Node => this.nodeReaders,
            HydraReaderType.Link => this.linkReaders,
            HydraReaderType.Equipment => this.equipmentReaders,
            HydraReaderType.Branch => this.branchReaders,
            _ => throw new NotSupportedException($"Unknown reader type {type}"),
        };

        if (targetReaders.Any(x => x is T))
        {
            throw new InvalidOperationException($"Reader {typeof(T)} already registered");
        }

        targetReaders.Add((HydraObjectCsvReader)Activator.CreateInstance(
            typeof(T),
            fileHeaders,
            this.reportingService,
            this.normalizationService)!);
    }

    /// <summary>
    /// The order of the list is the processing order: sections, nodes, links, equipment, branches.
    /// Pipes look up sections and storage tanks look up nodes read before them.
    /// </summary>
    public IList<HydraObjectCsvReader> GetAllReaders()
    {
        if (!this.isInitialized)
        {
            this.RegisterDefaultReaders();
        }

        if (this.sectionReader == null)
        {
            throw new InvalidOperationException("Section reader has not been registered");
        }

        var readers = new List<HydraObjectCsvReader> { this.sectionReader };
        readers.AddRange(this.nodeReaders);
        readers.AddRange(this.linkReaders);
        readers.AddRange(this.equipmentReaders);
        readers.AddRange(this.branchReaders);

        return readers;
    }

    private static List<FileHeader> Files(string fileName, string header)
    {
        return new List<FileHeader> { new FileHeader(fileName, header) };
    }

    private void RegisterDefaultReaders()
    {
        this.sectionReader = new HydraSectionCsvReader(
            Files("Sections.csv", BaseColumns + ";Hauteur (m)"),
            this.reportingService,
            this.normalizationService);

        this.RegisterReader<HydraNodeCsvReader>(
            HydraReaderType.Node,
            Files("Noeuds.csv", BaseColumns + ";X;Y;Z terrain"));

        this.RegisterReader<HydraParametricPipeCsvReader>(
            HydraReaderType.Link,
            Files("ConduitesParametriques.csv", LinkColumns + ";Longueur (m);Zam;Zav;Id section;V total(m3)"));
        this.RegisterReader<HydraParametricPipeOpCsvReader>(
            HydraReaderType.Link,
            Files("ConduitesParametriquesOp.csv", LinkColumns + ";Longueur (m);Zam;Zav;Nom geometrie;V total(m3)"));
        this.RegisterReader<HydraPipeWithoutPressureCsvReader>(
            HydraReaderType.Link,
            Files("ConduitesSansPression.csv", LinkColumns));

        this.RegisterReader<HydraPumpCsvReader>(
            HydraReaderType.Equipment,
            Files("Pompes.csv", LinkColumns));
        this.RegisterReader<HydraPumpGroupCsvReader>(
            HydraReaderType.Equipment,
            Files("GroupesPompes.csv", LinkColumns + ";Debit (m3/s);No pompe"));
        this.RegisterReader<HydraStorageTankCsvReader>(
            HydraReaderType.Equipment,
            Files("Bassins.csv", BaseColumns + ";Id noeud;Cote d eau (m);Surface (m2)"));
        this.RegisterReader<HydraWeirCsvReader>(
            HydraReaderType.Equipment,
            Files("Deversoirs.csv", LinkColumns));
        this.RegisterReader<HydraValveCsvReader>(
            HydraReaderType.Equipment,
            Files("Vannes.csv", LinkColumns + ";Largeur vanne;Z radier;Z voute;I mode"));
        this.RegisterReader<HydraSValveCsvReader>(
            HydraReaderType.Equipment,
            Files("VannesS.csv", BaseColumns + ";Id noeud;Largeur;Z radier;Z voute;Mode d action"));
        this.RegisterReader<HydraRgValveCsvReader>(
            HydraReaderType.Equipment,
            Files("VannesRG.csv", LinkColumns + ";Largeur;Z radier;Z voute;Type regulation;Mode d action"));
        this.RegisterReader<HydraRgbValveCsvReader>(
            HydraReaderType.Equipment,
            Files("VannesRGB.csv", BaseColumns + ";Id noeud;Largeur vanne (m);Z radier;Z voute;Type regulation;Mode d action"));

        this.isInitialized = true;
    }
}
