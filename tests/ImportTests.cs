/*
 * Exercises the Hydra model import, both end to end and piece by piece. Some tests go through the
 * host's import commands or a model's synchronization on the sample folders; others build the
 * import service by hand over CSV text written into a per-test scratch folder, then read the
 * import result and the report text. Sample folders are copied before they are edited, and the
 * scratch folder is removed on dispose. Report assertions look for the '## [Key] : count' lines
 * and the per-line messages.
 */
using FendaVia.Influx.Configuration;
using FendaVia.Influx.Hydra.Configuration;
using FendaVia.Influx.Hydra.Import.Service;
using FendaVia.Influx.Hydra.Project;
using FendaVia.Influx.Model.Hydraulic;
using FendaVia.Influx.Package.Configuration;
using FendaVia.Influx.Spatial;
using Hydra.Example;
using Xunit;
using Entities = FendaVia.Influx.Hydra.Entities;

namespace FendaVia.Influx.Hydra.Tests;

public class ImportTests : IDisposable
{
    /// <summary>
    /// Sample folders are expected beside the test binaries.
    /// </summary>
    private static readonly string Samples = Path.Combine(AppContext.BaseDirectory, "samples");
    /// <summary>
    /// A fresh GUID per test instance keeps tests from sharing files; the folder itself is only
    /// created by Write and Copy.
    /// </summary>
    private readonly string scratch = Path.Combine(Path.GetTempPath(), "hydra-import-tests", Guid.NewGuid().ToString("N"));

    public void Dispose()
    {
        // Tests that never write a file leave no folder, hence the existence check.
        if (Directory.Exists(scratch))
        {
            Directory.Delete(scratch, true);
        }
    }

    [Fact]
    public void StandardFolderImportsThroughTheRegisteredServiceAndAgainUpdatesAndDeletes()
    {
        using var host = ExampleHost.Start();
        var report = new StringWriter();
        // false matches the standard sample; the MagesV1 sample below is imported with true.
        var model = ImportCommands.ImportModel(host, "Std", Path.Combine(Samples, "standard"), false, report);

        Assert.Contains("## [InvalidLine] : 1", report.ToString());
        Assert.Contains("ConduitesParametriques.csv > line 4", report.ToString());
        var structure = model.ModelStructure;
        Assert.Equal(7, structure.Nodes.Count);
        var pipe = Assert.Single(structure.GetLinks("SM1_PF_P1"));
        Assert.Equal(("SM1_NOD_N1", "SM1_NOD_N2"), (pipe.UpstreamNode?.Id, pipe.DownstreamNode?.Id));
        Assert.Equal(171.4, pipe.UpstreamRoof, 6);
        Assert.All(structure.Links, l => Assert.NotNull(l.UpstreamNode));
        var equipment = Equipment(host, model);
        Assert.Equal(new[] { "SM1_CLBO_B1", "SM1_QD_PMP1", "SM1_QMS_W1", "SM1_QMV_V1" }, equipment.Select(e => e.Name).Order());
        var valve = equipment.OfType<Entities.HydraValve>().Single();
        // Height is the gap between roof and invert: 171.2 − 170.0 = 1.2.
        Assert.Equal((1.5, 1.2, 170.0, 171.2, Entities.ClearingMode.DownwardClearing), (valve.Width.Value, valve.Height.Value, valve.Invert.Value, valve.Roof.Value, valve.Type));
        Assert.Equal(260.0, equipment.OfType<Entities.HydraStorageTank>().Single().MaxVolume.Value);

        // The user changes the valve and removes the pump, then imports the folder into the same model.
        var folder = Copy(Path.Combine(Samples, "standard"));
        // Edits are made to a scratch copy, so the shared sample stays intact for the other tests.
        File.Delete(Path.Combine(folder, "Pompes.csv"));
        File.WriteAllText(Path.Combine(folder, "Vannes.csv"), "Modele;Element;Identifiant;Noeud amont;Noeud aval;Largeur vanne;Z radier;Z voute;I mode\nSM1;QMV;V1;N4;N5;2.0;170.0;171.5;2\n");
        report = new StringWriter();
        // Importing under the same name returns the same model instance instead of a new one.
        Assert.Same(model, ImportCommands.ImportModel(host, "Std", folder, false, report));

        // V1 counts as updated, the pump missing from the folder as deleted, and nothing is new.
        Assert.Contains("## [AddedEquipment] : 0", report.ToString());
        Assert.Contains("## [UpdatedEquipment] : 1", report.ToString());
        Assert.Contains("## [DeletedEquipment] : 1", report.ToString());
        var after = Equipment(host, model);
        Assert.Equal(new[] { "SM1_CLBO_B1", "SM1_QMS_W1", "SM1_QMV_V1" }, after.Select(e => e.Name).Order());
        var updated = after.OfType<Entities.HydraValve>().Single();
        // Equipment is matched by name, so the valve keeps its id across the reimport.
        Assert.Equal(valve.Id, updated.Id);
        Assert.Equal((2.0, 1.5, 171.5, Entities.ClearingMode.UpwardClearing), (updated.Width.Value, updated.Height.Value, updated.Roof.Value, updated.Type));
        // The pump's link also leaves the model structure.
        Assert.Empty(model.ModelStructure.GetLinks("SM1_QD_PMP1"));
    }

    [Fact]
    public void MagesV1FolderImportsEveryKindOfFile()
    {
        using var host = ExampleHost.Start();
        var report = new StringWriter();
        // true selects the MagesV1 readers for this sample.
        var model = ImportCommands.ImportModel(host, "Mages", Path.Combine(Samples, "magesv1"), true, report);

        Assert.Contains("## [ValidFile] : 27", report.ToString());
        Assert.Contains("## [InvalidLine] : 0", report.ToString());
        Assert.Contains("## [ValidPump] : 4", report.ToString());
        Assert.Contains("## [ValidBranch] : 4", report.ToString());
        var structure = model.ModelStructure;
        var catchment = Assert.Single(structure.GetCatchments("SM1_BV_BV1"));
        // Catchment coordinates come back as longitude and latitude, compared to four decimals.
        Assert.Equal(4.82585, catchment.Location.Longitude, 4);
        Assert.Equal(45.75664, catchment.Location.Latitude, 4);
        Assert.Equal(NodeType.NodeObservation, Assert.Single(structure.GetNodes("SM1_HY_HY1")).Type);
        // The alias A1 is read from node N1.
        Assert.Equal("A1", ((HydraNode)structure.GetNodes("SM1_NOD_N1").Single()).GetAlias());
        Assert.Equal(0.8, structure.GetLinks("SM1_QMP_QMP1").Single().GetPumpMaxFlow().Value, 6);
        Assert.Equal(172.8, structure.GetLinks("SM1_CI_CI1").Single().UpstreamRoof, 6);
        Assert.Null(structure.GetLinks("SM1_DL_DL1").Single().DownstreamNode);

        var equipment = Equipment(host, model);
        Assert.Equal(26, equipment.Count);
        var branch = equipment.OfType<Entities.HydraBranch>().Single(b => b.Name == "SM1_MRKB_M1");
        Assert.Equal(new[] { "SM1_CI_CI1", "SM1_CI_CI2" }, branch.LinksConfiguration);
        // The storage volume is compared to four decimals.
        Assert.Equal(169.45751, branch.MaximumStorageVolume.Value, 4);
        var listed = equipment.OfType<Entities.HydraBranch>().Single(b => b.Name == "SM1_BRN_BR1");
        Assert.Equal(new[] { "SM1_OV_OV1", "SM1_OV_OV2", "SM1_PF_PF1" }, listed.LinksConfiguration);
        Assert.Equal(0.7, equipment.OfType<Entities.HydraValve>().Single(v => v.Name == "SM1_RGB_RGB2").Height.Value);
    }

    [Fact]
    public void SynchronizationThroughTheConfigurationContainerAddsThenUpdatesAndDeletes()
    {
        using var host = ExampleHost.Start();
        // The model is set up by hand, so SynchronizeAsync reads the sample folder named by
        // ModelFolder.
        var model = new Entities.HydraModel { Name = "Mages", ModelFolder = Path.Combine(Samples, "magesv1"), MagesV1Model = true, Projection = new ProjectionSystem("EPSG:2154"), ExecutableProfileName = "Hydra" };
        host.EntityStore.Add(model);

        // .Result blocks on the task; the first pass adds all 26 equipment and reports only the
        // model itself as updated.
        var first = model.SynchronizeAsync(new AssetConnectorContext()).Result;
        Assert.Equal(26, first.AddedEntities.Count);
        Assert.Equal(model, Assert.Single(first.UpdatedEntities));
        Assert.Empty(first.DeletedEntities);

        var folder = Copy(Path.Combine(Samples, "magesv1"));
        var pumps = Path.Combine(folder, "HYDRA_QD.csv");
        // Dropping every line that names QD2 removes that pump from the copied folder.
        File.WriteAllLines(pumps, File.ReadAllLines(pumps).Where(l => !l.Contains(";QD2;")));
        var tanks = Path.Combine(folder, "HYDRA_CLBO.csv");
        // B2's 167.0 becomes 167.5; nothing else in the tank file changes.
        File.WriteAllText(tanks, File.ReadAllText(tanks).Replace(";B2;N10;2;2;167.0;150;", ";B2;N10;2;2;167.5;150;"));
        // QD2's id is taken now, because after the second pass it is gone from the store.
        var qd2 = host.EntityStore.GetAll<Entities.HydraPump>().Single(p => p.Name == "SM1_QD_QD2");
        // Pointing ModelFolder at the copy makes the next pass read the edited files.
        model.ModelFolder = folder;

        var second = model.SynchronizeAsync(new AssetConnectorContext()).Result;
        Assert.Empty(second.AddedEntities);
        // Apart from the model, the one updated entity is tank B2, whose roof and maximum volume
        // follow the edited line.
        var tank = Assert.IsType<Entities.HydraStorageTank>(Assert.Single(second.UpdatedEntities, e => e != model));
        Assert.Equal((167.5, 375.0), (tank.RoofElevation.Value, tank.MaxVolume.Value));
        Assert.Equal(qd2.Id, Assert.Single(second.DeletedEntities));
    }

    [Fact]
    public void RepeatedLinesMakeOneElementAndPumpGroupFlowAddsTheBestFlowOfEachPump()
    {
        // Lines of one identifier are grouped: nodes keep their first line, pump group lines feed
        // one flow, and tank lines build one level table.
        var (import, _) = Import(false,
            ("Noeuds.csv", "Modele;Element;Identifiant;X;Y;Z terrain\nsm1;NOD;n1;842000;6519000;10\nSM1;NOD;N1;842500;6519500;99\nSM1;NOD;N2;842100;6519000;9"),
            ("GroupesPompes.csv", "Modele;Element;Identifiant;Noeud amont;Noeud aval;Debit (m3/s);No pompe\nSM1;QMP;G1;N1;N2;0.2;1\nSM1;QMP;G1;N1;N2;0.5;1\nSM1;QMP;G1;N1;N2;0.3;2\nSM1;QMP;G2;N2;N1;0.4;1"),
            ("Bassins.csv", "Modele;Element;Identifiant;Id noeud;Cote d eau (m);Surface (m2)\nSM1;CLBO;T1;N2;10;5\nSM1;CLBO;T1;N2;11;20\nSM1;CLBO;T1;N2;13;30"));

        // Identifiers are normalized (upper case), so "sm1/n1" and "SM1/N1" are one node: the first line wins.
        var node = Assert.Single(import.ModelStructure.GetNodes("SM1_NOD_N1"));
        // 10 comes from the lower-case first line; the second line's 99 is ignored.
        Assert.Equal(10, node.GroundElevation);
        // Three nodes, although the node file names only two distinct ones.
        Assert.Equal(3, import.ModelStructure.Nodes.Count);
        // G1's flow adds up the best flow of each pump: max(0.2, 0.5) for pump 1 plus 0.3 for pump
        // 2 gives 0.8; G2 has one line, 0.4.
        Assert.Equal(0.8, import.ModelStructure.GetLinks("SM1_QMP_G1").Single().GetPumpMaxFlow().Value, 6);
        Assert.Equal(0.4, import.ModelStructure.GetLinks("SM1_QMP_G2").Single().GetPumpMaxFlow().Value, 6);
        var tank = import.Equipments.OfType<Entities.HydraStorageTank>().Single();
        // The level table 10/5, 11/20, 13/30 gives invert 10 and roof and ground 13; 80 matches
        // each rise times the surface at its top, 1 × 20 + 2 × 30.
        Assert.Equal((10.0, 13.0, 13.0, 80.0), (tank.InvertElevation.Value, tank.RoofElevation.Value, tank.GroundElevation.Value, tank.MaxVolume.Value));
    }

    [Fact]
    public void ARequiredColumnMissingFromTheRegisteredHeaderRejectsEveryLine()
    {
        var report = new HydraImportReportService();
        // The header registered for Noeuds.csv lacks 'Z terrain'; although the file has that
        // column, every line is rejected for a missing required value.
        var reader = new HydraNodeCsvReader(new[] { new FileHeader("Noeuds.csv", "Modele;Element;Identifiant;X;Y") }, report, new HydraNormalizationService());
        var file = Write("Noeuds.csv", "Modele;Element;Identifiant;X;Y;Z terrain\nSM1;NOD;N1;842000;6519000;10\nSM1;NOD;N2;842100;6519000;9");
        var import = new HydraModelImport();

        reader.Process(new[] { new FileInfo(file) }, import, new ProjectionSystem("EPSG:2154"));

        Assert.Empty(import.Nodes);
        Assert.Contains("## [InvalidLineMissingRequired] : 2", report.ExportReport());
        Assert.Contains("Noeuds.csv : line 2 : Column Z terrain", report.ExportReport());
    }

    [Fact]
    public void TheReportCountsBadLinesSkippedElementsAndKeepsTheGoodLines()
    {
        // Each file carries faults of its own: a short node line, a decimal comma, an unknown
        // section and a tank on an unknown node.
        var (import, report) = Import(false,
            ("Sections.csv", "Modele;Element;Identifiant;Hauteur (m)\nSM1;SECT;S1;1.5"),
            ("Noeuds.csv", "Modele;Element;Identifiant;X;Y;Z terrain\nSM1;NOD;N1;842000;6519000;10\nSM1;NOD;N2;842100;6519000;9\nSM1;NOD;N3;842200"),
            ("ConduitesParametriques.csv", "Modele;Element;Identifiant;Noeud amont;Noeud aval;Longueur (m);Zam;Zav;Id section;V total(m3)\n"
                + "SM1;PF;P1;N1;N2;100;8;7;s1;12\nSM1;PF;P2;N1;N2;12,5;8;7;S1;3\nSM1;PF;P3;N1;N2;100;8;7;S9;3"),
            ("Bassins.csv", "Modele;Element;Identifiant;Id noeud;Cote d eau (m);Surface (m2)\nSM1;CLBO;T1;N7;10;5"));

        // N3 is short and gives no node.
        Assert.Equal(new[] { "SM1_NOD_N1", "SM1_NOD_N2" }, import.ModelStructure.Nodes.Select(n => n.Id));
        var pipe = Assert.Single(import.ModelStructure.Links);
        // The lower-case section id s1 still finds S1, and 9.5 is Zam 8 plus S1's 1.5; the volume
        // 12 is taken as given.
        Assert.Equal(("SM1_PF_P1", 9.5, 12.0), (pipe.Id, pipe.UpstreamRoof, pipe.Volume));
        // A short line and a decimal comma (not a thousands separator) are bad lines.
        Assert.Contains("## [InvalidLine] : 2", report);
        Assert.Contains("Noeuds.csv > line 3 : Invalid line", report);
        Assert.Contains("ConduitesParametriques.csv > line 2 : The input string '12,5'", report);
        // P3 names the unknown section S9 and is skipped; tank T1 sits on the unknown node N7 and
        // is skipped too, which leaves no equipment.
        Assert.Contains("## [SkippedLink] : 1", report);
        Assert.Contains("## [SkippedStorageTank] : 1", report);
        // All four files count as valid even though some of their lines are not.
        Assert.Contains("## [ValidFile] : 4", report);
        Assert.Contains("## [FoundNode] : 2", report);
        Assert.Empty(import.Equipments);
    }

    [Fact]
    public void InjectableNodesAndAliasesAreResolvedAgainstImportedNodes()
    {
        // The second node file repeats N2, so two nodes match N2 and the injectable node H3 on N2
        // becomes ambiguous.
        var (import, report) = Import(true,
            ("HYDRA_NOD.csv", "#VERSION;MODELE;ELEMENT;NOM;LAMBERTX;LAMBERTY;TERRAIN;SECTION;Z0;COMMENTAIRE\n1;SM1;NOD;N1;842000;6519000;10;;;\n1;SM1;NOD;N2;842100;6519000;9;;;"),
            ("hydra_nod.csv", "#VERSION;MODELE;ELEMENT;NOM;LAMBERTX;LAMBERTY;TERRAIN;SECTION;Z0;COMMENTAIRE\n1;SM1;NOD;N2;842100;6519000;9;;;"),
            ("HYDRA_HY.csv", "#VERSION;MODELE;ELEMENT;NOM;NOEUD_AMONT\n1;SM1;HY;H1;N1\n1;SM1;HY;H1;N1\n1;SM1;HY;H2;N9\n1;SM1;HY;H3;N2"),
            ("HYDRA_MRKP.csv", "#VERSION;MODELE;ELEMENT;NOM;NOEUD_AMONT;COMMENTAIRE\n1;SM1;MRKP;A1;N1;\n1;SM1;MRKP;A2;N1;\n1;SM1;MRKP;A3;N9;"));

        var nodes = import.ModelStructure;
        var n1 = (HydraNode)nodes.GetNodes("SM1_NOD_N1").Single();
        var h1 = Assert.Single(nodes.GetNodes("SM1_HY_H1"));
        // H1, listed twice, becomes one observation node that takes N1's ground elevation and
        // position.
        Assert.Equal((NodeType.NodeObservation, 10.0, n1.Location.Longitude), (h1.Type, h1.GroundElevation, h1.Location.Longitude));
        // H2 points at the missing N9 and H3 at the doubled N2, so both are skipped.
        Assert.Empty(nodes.GetNodes("SM1_HY_H2"));
        Assert.Empty(nodes.GetNodes("SM1_HY_H3"));
        // A1 is the only alias kept: A2 finds N1 already aliased and A3 finds no N9.
        Assert.Equal("A1", n1.GetAlias());
        Assert.Contains("## [SkippedInjectableNode] : 2", report);
        Assert.Contains("Several nodes SM1_NOD_N2 match the injectable node SM1_HY_H3.", report);
        Assert.Contains("## [AliasAdded] : 1", report);
        Assert.Contains("## [SkippedAliasName] : 2", report);
        Assert.Contains("An alias has already been defined for node 'SM1_NOD_N1' : 'A1'", report);
        Assert.Contains("Cannot find node 'SM1_NOD_N9' that match the alias 'A3'", report);
    }

    [Fact]
    public void MagesV1TanksPumpGroupsAndSectionRoofsComeFromTheirLineGroups()
    {
        // Shared header for the HYDRA_PF.csv content below.
        const string pipes = "#VERSION;MODELE;ELEMENT;NOM;NOEUD_AMONT;NOEUD_AVAL;RADIER_AMONT;RADIER_AVAL;LONGUEUR;COEFF_K;ENSABLEMENT;SECTION;TYPE_COLLECTEUR;BIEF;COMMENTAIRE\n";
        // Rows of one section, pump group or tank are grouped by name and read through their index
        // columns, whatever the line order.
        var (import, report) = Import(true,
            ("HYDRA_NOD.csv", "#VERSION;MODELE;ELEMENT;NOM;LAMBERTX;LAMBERTY;TERRAIN\n1;SM1;NOD;N1;842000;6519000;10\n1;SM1;NOD;N2;842100;6519000;9"),
            ("HYDRA_SECT.csv", "#VERSION;MODELE;ELEMENT;NOM;NB;NO_ORDRE;MIROIR;RADIER\n1;SM1;SECT;S1;3;3;0;1.2\n1;SM1;SECT;S1;3;1;0;0\n1;SM1;SECT;S1;3;2;1;0.6"),
            ("HYDRA_PF.csv", pipes + "1;SM1;PF;P1;N1;N2;8;7;100;70;0;S1;;;\n1;SM1;PF;P2;N1;N2;8;7;100;70;0;S2;;;\n1;SM1;PF;P3;N1;N2;8;x;100;70;0;S1;;;"),
            ("HYDRA_QMP.csv", "#VERSION;MODELE;ELEMENT;NOM;NOEUD_AMONT;NOEUD_AVAL;NB;INDEX_PMP;DEMARRAGE;ARRET;NB;INDEX_TAB;CHARGE;DEBIT\n"
                + "1;SM1;QMP;G1;N1;N2;2;1;0;0;2;1;5;0.3\n1;SM1;QMP;G1;N1;N2;2;1;0;0;2;2;2;0.45\n1;SM1;QMP;G1;N1;N2;2;2;0;0;2;1;5;0.35"),
            ("HYDRA_CLBO.csv", "#VERSION;MODELE;ELEMENT;NOM;NOEUD_AMONT;NB;INDEX;COTE;SURFACE\n1;SM1;CLBO;B1;N2;3;1;10;5\n1;SM1;CLBO;B1;N2;3;2;11;20\n1;SM1;CLBO;B1;N2;3;3;13;30\n1;SM1;CLBO;B2;N7;1;1;10;5"));

        // P2 names the undefined section S2 and P3 has the unreadable 'x', so P1 is the only link
        // besides the pump group.
        var pipe = Assert.Single(import.ModelStructure.Links, l => l.Type != LinkType.Pump);
        // S1's rows carry RADIER 1.2 (NO_ORDRE 3), 0 and 0.6; the roofs are the pipe inverts plus
        // 1.2: 8 + 1.2 = 9.2 and 7 + 1.2 = 8.2.
        Assert.Equal(("SM1_PF_P1", 9.2, 8.2), (pipe.Id, pipe.UpstreamRoof, pipe.DownstreamRoof));
        // Pump 1 has two table rows, 0.3 and 0.45, and pump 2 has one, 0.35; the best of each adds
        // up to 0.45 + 0.35 = 0.8.
        Assert.Equal(0.8, import.ModelStructure.GetLinks("SM1_QMP_G1").Single().GetPumpMaxFlow().Value, 6);
        var tank = import.Equipments.OfType<Entities.HydraStorageTank>().Single();
        // B1's three rows give the same levels and volume as the standard tank test; B2 on the
        // unknown N7 is skipped.
        Assert.Equal(("SM1_CLBO_B1", 10.0, 13.0, 80.0), (tank.Name, tank.InvertElevation.Value, tank.RoofElevation.Value, tank.MaxVolume.Value));
        // The tank's node sits at the latitude of N2, the node its line names.
        Assert.Equal(import.ModelStructure.GetNodes("SM1_NOD_N2").Single().Location.Latitude, import.ModelStructure.GetNodes("SM1_CLBO_B1").Single().Location.Latitude);
        Assert.Contains("## [SkippedLink] : 1", report);
        Assert.Contains("## [SkippedStorageTank] : 1", report);
        Assert.Contains("HYDRA_PF.csv > line 3 : The input string 'x'", report);
    }

    [Fact]
    public void ReimportMatchesEquipmentByNameWithinTheModelOnly()
    {
        using var host = ExampleHost.Start();
        // A null report writer is accepted; both models come from the same folder and so share
        // equipment names.
        var other = ImportCommands.ImportModel(host, "Other", Path.Combine(Samples, "standard"), false, null);
        var model = ImportCommands.ImportModel(host, "Std", Path.Combine(Samples, "standard"), false, null);
        var folder = Copy(Path.Combine(Samples, "standard"));
        // Deleting this file removes one equipment from Std's next update.
        File.Delete(Path.Combine(folder, "Deversoirs.csv"));

        // The update goes through the registered 'Hydra' import service, with a fresh context that
        // collects the added, updated and deleted entities.
        var context = host.CreateImportContext();
        model.ModelFolder = folder;
        host.CreateImportService("Hydra").Update(context, model.Id, null);

        // Unchanged equipment is neither added nor updated; only this model's weir is deleted.
        Assert.Empty(context.GetAddedEntities());
        Assert.Equal(model, Assert.Single(context.GetUpdatedEntities()));
        Assert.Single(context.GetDeletedEntities());
        // Std drops to three equipment while Other keeps all four, so matching by name never
        // crosses models.
        Assert.Equal(3, Equipment(host, model).Count);
        Assert.Equal(4, Equipment(host, other).Count);
    }

    /// <summary>
    /// All equipment in the host store that belongs to the given model.
    /// </summary>
    private static List<ModelEquipment> Equipment(FendaVia.Influx.Hosting.StandInHost host, Entities.HydraModel model) =>
        host.EntityStore.GetAll<ModelEquipment>().Where(e => e.ModelId == model.Id).ToList();

    /// <summary>
    /// Writes each file into the scratch folder, wires the import service with both reader
    /// providers over one report and one normalization service, and imports a model whose folder is
    /// scratch; the report is exported after the import, so it holds every count.
    /// </summary>
    private (HydraModelImportResult Result, string Report) Import(bool magesV1, params (string Name, string Content)[] files)
    {
        foreach (var (name, content) in files)
        {
            Write(name, content);
        }

        var report = new HydraImportReportService();
        var normalization = new HydraNormalizationService();
        var service = new HydraImportService(report, new HydraCsvReaderProvider(report, normalization), new HydraCsvReaderProviderMagesV1(report, normalization));
        var model = new Entities.HydraModel { Name = "M", ModelFolder = scratch, MagesV1Model = magesV1, Projection = new ProjectionSystem("EPSG:2154") };
        return (service.Import(new HydraModelImportContext(model, scratch)), report.ExportReport());
    }

    private string Write(string name, string content)
    {
        Directory.CreateDirectory(scratch);
        var path = Path.Combine(scratch, name);
        // The added newline ends the last line of every file.
        File.WriteAllText(path, content + "\n");
        return path;
    }

    private string Copy(string folder)
    {
        // The copy lands in scratch under the sample's folder name, and only its top-level CSV
        // files are taken.
        var target = Path.Combine(scratch, Path.GetFileName(folder));
        Directory.CreateDirectory(target);
        foreach (var file in Directory.GetFiles(folder, "*.csv"))
        {
            File.Copy(file, Path.Combine(target, Path.GetFileName(file)));
        }

        return target;
    }
}
