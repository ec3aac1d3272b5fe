/*
 * Exercises Hydra validation against a fresh example host in each test: the validate command
 * reading CSV model files and text plant and run files, the valve-versus-gate constraint
 * validator, model and run configuration checks, the save hook and the branch auto-configurator.
 * xUnit builds a new instance per test, so each test gets its own temporary directory, which
 * Dispose removes. Add, Constraints and Write put entities into the host's store or files into
 * that directory.
 */
using FendaVia.Em2s;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Influx.Entities;
using FendaVia.Influx.Hosting;
using FendaVia.Influx.Hydra.Entities;
using FendaVia.Influx.Model.Hydraulic;
using Hydra.Example;
using Xunit;

namespace FendaVia.Influx.Hydra.Tests;

public class ValidationTests : IDisposable
{
    /// <summary>
    /// The tests compare whole sequences, so this order is the order in which the validator is
    /// expected to emit one warning per differing valve property.
    /// </summary>
    private static readonly string[] ValveWarnings =
    [
        HydraResources.ValveInvertMismatch, HydraResources.ValveRoofMismatch, HydraResources.ValveOpeningDirectionMismatch,
        HydraResources.ValveHundredPercentOpenPositionMismatch, HydraResources.ValveZeroPercentOpenPositionMismatch,
    ];

    private readonly string directory = Directory.CreateTempSubdirectory("hydra-validate-").FullName;

    /// <summary>
    /// The recursive delete also removes the model subfolder and any files written by Write.
    /// </summary>
    public void Dispose() => Directory.Delete(directory, true);

    [Fact]
    public void ValidateCommandReportsTheEntitiesAndTheValveThatDisagreesWithItsGate()
    {
        // V1 (downward, 170.0-171.2) agrees with G1; V2 (upward, 169.5-170.5) differs from G2 in invert and direction.
        var model = Directory.CreateDirectory(Path.Combine(directory, "model")).FullName;
        // The plant file refers to these valves as model, element code and identifier joined by
        // underscores, such as SM1_QMV_V1.
        File.WriteAllText(Path.Combine(model, "Noeuds.csv"), "Modele;Element;Identifiant;X;Y;Z terrain\nSM1;NOD;N1;842000;6519000;172.5\nSM1;NOD;N2;842150;6518900;171.8\n");
        File.WriteAllText(Path.Combine(model, "Vannes.csv"), "Modele;Element;Identifiant;Noeud amont;Noeud aval;Largeur vanne;Z radier;Z voute;I mode\n"
            + "SM1;QMV;V1;N1;N2;1.5;170.0;171.2;1\nSM1;QMV;V2;N2;N1;1.0;169.5;170.5;2\n");
        // G2 differs from V2 in invert (169.4 against 169.5) but has the same roof, 170.5, which
        // is why the roof warning is dropped from the expected list below.
        var plant = Write("plant.txt", "gate;G1;170.0;171.2;Down;170.0;171.2\ngate;G2;169.4;170.5;Down;169.4;170.5\nconstraint;SM1_QMV_V1;G1\nconstraint;SM1_QMV_V2;G2\n");
        // A hot start save offset of 02:00 exceeds the 01:00 hindcast and produces the run
        // configuration error asserted below.
        var run = Write("run.txt", "config;name;Run A\nconfig;hindcast;01:00\nconfig;forecast;02:00\nconfig;hotstartsaveoffset;02:00\n");
        using var host = ExampleHost.Start();
        var output = new StringWriter();

        // The --name option gives the model the name "1Basin", which fails the name check, while
        // "Basin_1" passes in the theory further down.
        var code = ValidateCommand.Validate(host, ["--name", "1Basin", model, plant, run], output);

        var text = output.ToString();
        // Exit code 1 is expected together with the critical warnings listed below.
        Assert.Equal(1, code);
        Assert.Contains($"CriticalWarning\tHydraModel '1Basin'\t{HydraResources.InvalidModelName}", text);
        Assert.Contains($"CriticalWarning\tHydraRunConfiguration 'Run A'\t{HydraResources.HotstartSaveOffsetIsGreaterThanHindcastError}", text);
        // This line reports the same save hook that SaveHookCompletesTheModelSeries checks
        // directly.
        Assert.Contains("Save changed HydraModel '1Basin': HydrologicInflowTimeSeries quantity (not set) -> Flow", text);
        Assert.Contains("SM1_QMV_V2 -> G2: invert 169.5/169.4, roof 170.5/170.5, opening UpwardClearing/Down", text);
        // Lines are trimmed so that stray trailing whitespace does not break the match. V1 adds
        // nothing, so only V2's four mismatches remain, in ValveWarnings order.
        Assert.Equal(
            ValveWarnings.Except([HydraResources.ValveRoofMismatch]).Select(w => $"Warning\t(configuration)\t{w}"),
            text.Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith("Warning\t(configuration)")));
    }

    [Fact]
    public void ValveValidatorComparesTheModelsOwnMappingsOnly()
    {
        using var host = ExampleHost.Start();
        var model = Add(host, new HydraModel { Name = "M1" });
        var other = Add(host, new HydraModel { Name = "M2" });
        Add(host, new HydraValve { ExternalId = "V1", Parent = model, Type = ClearingMode.UpwardClearing, Invert = 10, Roof = 11 });
        Add(host, new HydraValve { ExternalId = "V2", Parent = model, Type = ClearingMode.DownwardClearing, Invert = 10, Roof = 11 });
        Add(host, new HydraValve { ExternalId = "V3", Parent = other, Type = ClearingMode.Unknown, Invert = 10, Roof = 11 });
        // The ExternalId V1 exists in both models. M2's mapping must pick M2's own V1, with invert
        // 9, and not M1's matching V1.
        Add(host, new HydraValve { ExternalId = "V1", Parent = other, Type = ClearingMode.UpwardClearing, Invert = 9, Roof = 11 });
        Add(host, new RectangularGate { Mnemonic = "G1", LowInvert = 10, OrificeHeight = 11, OpeningDirection = OpeningDirectionEnum.Up, HundredPercentOpenPosition = 11, ZeroPercentOpenPosition = 10 });
        Add(host, new RectangularGate { Mnemonic = "G2", LowInvert = 9, OrificeHeight = 12, OpeningDirection = OpeningDirectionEnum.Unknown, HundredPercentOpenPosition = 11, ZeroPercentOpenPosition = 10 });
        // V2 points at a gate G3 that does not exist, and V9 names no valve in M1.
        Add(host, Constraints(model, ("V1", "G1"), ("V2", "G3"), ("V9", "G2")));
        Add(host, Constraints(other, ("V3", "G2"), ("V1", "G1")));

        // Exactly one validator is created, which is the valve constraint validator registered at
        // start-up.
        var validator = Assert.Single(host.CreateValidators());
        var context = new FendaVia.Em2s.Configuration.ConfigurationVersionValidationContext(host.EntityStore);
        validator.Validate(context);

        // M1: a matching valve, mappings to a missing gate or valve: nothing. M2's V3 -> G2: every
        // property differs (an unknown clearing mode never matches), each warned once; M2's own V1
        // has another invert, and so closed position, than G1.
        Assert.Equal(ValveWarnings.Append(HydraResources.ValveInvertMismatch).Append(HydraResources.ValveZeroPercentOpenPositionMismatch), context.Messages.Select(m => m.Text));
        // The valve checks report plain warnings, whereas the model and run checks further down
        // report critical warnings.
        Assert.All(context.Messages, m => Assert.Equal(ValidationSeverity.Warning, m.Severity));
    }

    [Theory]
    [InlineData("Basin_1", true)]
    [InlineData("1Basin", true, nameof(HydraResources.InvalidModelName))]
    [InlineData(null, true, nameof(HydraResources.InvalidModelName))]
    [InlineData("Basin_1", false, nameof(HydraResources.ModelFolderPathError))]
    public void ModelNeedsAValidNameAndAnExistingFolder(string name, bool folderExists, params string[] expected)
    {
        using var host = ExampleHost.Start();
        var model = Add(host, new HydraModel { Name = name, ExecutableProfileName = "Hydra", ModelFolder = folderExists ? directory : Path.Combine(directory, "missing") });

        var messages = host.ValidateConfiguration().Messages;

        // The HydraResources properties are static and non-public, so reflection needs both
        // binding flags. nameof keeps the keys tied to the property names.
        var texts = expected.Select(key => typeof(HydraResources).GetProperty(key, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null));
        Assert.Equal(texts, messages.Select(m => m.Text));
        // Every message is attached to the model entity itself.
        Assert.All(messages, m => Assert.Same(model, m.Entity));
        Assert.All(messages, m => Assert.Equal(ValidationSeverity.CriticalWarning, m.Severity));
    }

    [Theory]
    [InlineData(2, 1, true)]
    [InlineData(1, 1, false)]
    public void HotstartSaveOffsetMustStayWithinTheHindcast(int offsetHours, int hindcastHours, bool rejected)
    {
        using var host = ExampleHost.Start();
        var model = Add(host, new HydraModel { Name = "M1", ExecutableProfileName = "Hydra", ModelFolder = directory });
        Add(host, new HydraRunConfiguration { Name = "R", Model = model, Hindcast = TimeSpan.FromHours(hindcastHours), HotstartSaveOffset = TimeSpan.FromHours(offsetHours) });

        var messages = host.ValidateConfiguration().Messages.Select(m => m.Text);

        Assert.Equal(rejected, messages.Contains(HydraResources.HotstartSaveOffsetIsGreaterThanHindcastError));
    }

    [Fact]
    public void HostValidatesTheEntitiesAndPartsARunConfigurationHolds()
    {
        // The tank conditions are held by the run configuration only; their entries validate themselves.
        using var host = ExampleHost.Start();
        // The model is valid, so none of the expected messages come from it.
        var model = Add(host, new HydraModel { Name = "M1", ExecutableProfileName = "Hydra", ModelFolder = directory });
        var run = Add(host, new HydraRunConfiguration { Name = "R", Model = model });
        var tanks = new HydraStorageTankLevelInitialConditions { Name = "T", Parent = model };
        // The entry is empty, and its missing name and level series are reported against the
        // parent tanks entity.
        tanks.StorageTankLevelsInitialConditions.Add(new HydraStorageTankLevelInitialCondition());
        run.HydraStorageTankLevelInitialConditions.Add(tanks);
        // Holding both a Hydra-specific and a standard rain boundary triggers the run-level
        // message. Neither boundary reports anything of its own.
        run.HydraRainBoundaryConfigurations.Add(new HydraRainBoundaryConfiguration { Name = "Rain", Parent = model, RainTimeSeries = new SpatialTimeSeries() });
        run.RainBoundaryConfigurations.Add(new RainBoundaryConfiguration { Name = "Std", Parent = model });

        var messages = host.ValidateConfiguration().Messages;

        // The run's message is expected before the two tank messages.
        Assert.Equal(
            new (EntityBase, string)[] { (run, HydraResources.OnlyStandardOrSpecificRainBoundariesConditions), (tanks, HydraResources.NamesRequired), (tanks, HydraResources.LevelInputTimeSeriesRequired) },
            messages.Select(m => (m.Entity, m.Text)));
    }

    [Fact]
    public void SaveHookCompletesTheModelSeries()
    {
        using var host = ExampleHost.Start();
        // The model is saved without a volume series, so the hook has to create one.
        var model = new HydraModel { Name = "M1", MagesV1Model = true, VolumeTimeSeries = null };
        var flow = new Quantity("m3/s");
        // The flow quantity is registered in the host so the hook can assign that same instance,
        // which is checked with Assert.Same below.
        host.Quantities[StandardQuantities.Flow] = flow;

        host.SaveEntity(model);

        Assert.Same(model, host.EntityStore.GetEntity(model.Id));
        Assert.Same(flow, model.HydrologicInflowTimeSeries.Quantity);
        Assert.Equal(HydraResources.VolumeTimeSeries, model.VolumeTimeSeries.Name);
        // After the save, volume results are switched off for this model.
        Assert.False(model.SaveOptions.ModelResultOption.SaveVolumeResults);
    }

    [Fact]
    public void BranchAutoConfiguratorFillsOnlyTheMissingQuantities()
    {
        using var host = ExampleHost.Start();
        var own = new Quantity("own flow");
        var bare = Add(host, new HydraBranch { Name = "B1" });
        var partly = Add(host, new HydraBranch { Name = "B2", FlowTimeSeries = new ScalarTimeSeries { Quantity = own } });
        var complete = Add(host, new HydraBranch { Name = "B3" });
        // The chained assignment gives B3 all three quantities, so the configurator has nothing to
        // fill on it.
        complete.LevelTimeSeries.Quantity = complete.FlowTimeSeries.Quantity = complete.SpeedTimeSeries.Quantity = own;

        var context = host.RunAutoConfigurators();

        // B3 is absent from the updated list. B1 and B2 appear in the order they were added to the
        // store.
        Assert.Equal(new EntityBase[] { bare, partly }, context.UpdatedEntities);
        // Level, flow and speed series map to the WaterLevel, Flow and
        // OpenChannelFlowForCinematicVelocity quantities in that order.
        Assert.Equal(
            new[] { host.Quantities[StandardQuantities.WaterLevel], host.Quantities[StandardQuantities.Flow], host.Quantities[StandardQuantities.OpenChannelFlowForCinematicVelocity] },
            new[] { bare.LevelTimeSeries.Quantity, bare.FlowTimeSeries.Quantity, bare.SpeedTimeSeries.Quantity });
        // B2 keeps its own flow quantity and only its empty series are filled.
        Assert.Same(own, partly.FlowTimeSeries.Quantity);
        Assert.Same(host.Quantities[StandardQuantities.WaterLevel], partly.LevelTimeSeries.Quantity);
    }

    [Fact]
    public void BranchAutoConfiguratorLeavesEveryBranchWhenTheHostLacksAStandardQuantity()
    {
        using var host = ExampleHost.Start();
        var branch = Add(host, new HydraBranch { Name = "B1" });
        // Only the speed quantity is removed. Even so, the level series, whose quantity is still
        // available, stays unset, so no series is filled when any one standard quantity is
        // missing.
        host.Quantities.Remove(StandardQuantities.OpenChannelFlowForCinematicVelocity);

        var context = host.RunAutoConfigurators();

        Assert.Empty(context.UpdatedEntities);
        Assert.Null(branch.LevelTimeSeries.Quantity);
    }

    /// <summary>
    /// Stores the entity in the host and returns it typed, so a test can keep a reference in one
    /// line.
    /// </summary>
    private static T Add<T>(StandInHost host, T entity)
        where T : EntityBase
    {
        host.EntityStore.Add(entity);
        return entity;
    }

    /// <summary>
    /// Builds constraints parented by the model, with one mapping from valve identifier to gate
    /// mnemonic for each tuple given.
    /// </summary>
    private static EquipmentConstraints Constraints(HydraModel model, params (string Valve, string Gate)[] mappings)
    {
        var constraints = new EquipmentConstraints { Parent = model };
        foreach (var (valve, gate) in mappings)
        {
            constraints.EquipmentConstraintHydraulicSingleElementRulesMapping.Add(new EquipmentConstraintHydraulicSingleElementRuleMapping { ModelEntityIdentifier = valve, PlantEntityMnemonic = gate });
        }

        return constraints;
    }

    /// <summary>
    /// Writes the text to a file in the test's temporary directory and returns its full path for
    /// the command arguments.
    /// </summary>
    private string Write(string name, string text)
    {
        var path = Path.Combine(directory, name);
        File.WriteAllText(path, text);
        return path;
    }
}
