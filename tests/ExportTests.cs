/*
 * Checks the module's export definitions: entities go into a freshly started host's entity store,
 * then either the export manager writes every definition to a folder, or one definition, looked up
 * by its file name, is run directly and its lines are compared. Each test starts and disposes its
 * own host, so stores never mix between tests. The expected text fixes the column order, ';'
 * between fields, '|' inside collections and quoting of any field that itself holds ';'.
 */
using FendaVia.Em2s;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Influx.Configuration.Export;
using FendaVia.Influx.Hydra.Configuration.Export;
using FendaVia.Influx.Hydra.Entities;
using FendaVia.Influx.Model.Hydraulic;
using Hydra.Example;
using Xunit;

namespace FendaVia.Influx.Hydra.Tests;

/// <summary>The export definitions the module registers, run by the host's export manager over the entity store.</summary>
public class ExportTests
{
    /// <summary>
    /// One branch with every kind of collection entry and one bare branch show how values are
    /// joined; the model and the pump give no branch lines, so the branch file holds exactly two
    /// rows under its header.
    /// </summary>
    [Fact]
    public void HostExportWritesOneFilePerDefinitionAndTheBranchFileJoinsCollectionsWithTheSeparators()
    {
        using var host = ExampleHost.Start();
        var model = new HydraModel { Name = "M" };
        var pump = new HydraPump { Name = "P1", ModelId = model.Id };
        var branch = new HydraBranch { Name = "B1", ModelId = model.Id, MaximumStorageVolume = 12.5, LinksConfiguration = { "L1", "L2" } };
        branch.Equipments.Add(new ModelBranchEquipment { Equipment = pump });
        // A null equipment entry is dropped from the joined list, which is why the expected
        // Equipments field holds only P1.
        branch.Equipments.Add(null);
        branch.Annotations.Add(new ModelBranchAnnotation { Text = "a" });
        // An annotation without text is left out of the joined field.
        branch.Annotations.Add(new ModelBranchAnnotation());
        // This text carries the field separator, so the whole joined value "a|b;c" is quoted in
        // the expected row.
        branch.Annotations.Add(new ModelBranchAnnotation { Text = "b;c" });
        var bare = new HydraBranch { Name = "B2", ModelId = model.Id };
        host.EntityStore.AddRange(new EntityBase[] { model, pump, branch, bare });
        var folder = Directory.CreateTempSubdirectory("hydra-export-").FullName;

        // Each definition yields one file here, and the returned paths come in the order branch,
        // RTC, variable series.
        var paths = host.ExportManager.ExportToFolder(host.EntityStore.All, folder);

        // File names are each definition's FileName with ':' turned into '_' and '.csv' added.
        Assert.Equal(
            new[] { HydraBranchExportDefinition.FileName, HydraRtcConfigurationExportDefinition.FileName, HydraVariableConditionalTimeSeriesExportDefinition.FileName }
                .Select(n => n.Replace(':', '_') + ".csv"),
            paths.Select(Path.GetFileName));
        // Rows end with \r\n, equipment is written as name:id, and B2's null volume and empty
        // collections leave four empty fields after its name.
        Assert.Equal(
            "Branch id;Branch name;Maximum storage volume;Conducts;Equipments;Annotations\r\n"
            + $"{branch.Id};B1;12.5;L1|L2;P1:{pump.Id};\"a|b;c\"\r\n"
            + $"{bare.Id};B2;;;;\r\n",
            File.ReadAllText(paths[0]));
        Directory.Delete(folder, true);
    }

    /// <summary>
    /// With an empty store, every registered definition still gives one export, named by its
    /// registration key, whose only line is the header.
    /// </summary>
    [Fact]
    public void EmptyConfigurationGivesEachDefinitionOneFileWithItsHeaderOnly()
    {
        using var host = ExampleHost.Start();

        foreach (var (name, definition) in host.ExportManager.Definitions)
        {
            var export = Assert.Single(definition.Export(host.EntityStore.All));
            Assert.Equal(name, export.FileName);
            Assert.Single(export.Lines);
        }
    }

    /// <summary>
    /// Pump rules come before valve rules whatever the store order; each rule gives one line of
    /// nine columns: the name, then four per side.
    /// </summary>
    [Fact]
    public void RtcExportListsPumpRulesFirstAndKeepsTheColumnsOfMissingOrEmptyForcingRules()
    {
        using var host = ExampleHost.Start();
        var series1 = new ScalarTimeSeries("S1");
        var series2 = new ScalarTimeSeries("S2");
        var mixed = new ModelForcingRuleMixedInput();
        mixed.ModelMixedInput.Inputs.Add(series1);
        // The null input is skipped, so the mixed ids field below joins only S1 and S2.
        mixed.ModelMixedInput.Inputs.Add(null);
        mixed.ModelMixedInput.Inputs.Add(series2);
        host.EntityStore.AddRange(new EntityBase[]
        {
            // Stored first, exported after the pump rule: a missing hindcast rule, a forecast rule without input.
            new HydraValveControlRule { Name = "V", ForecastForcingRule = new OpeningPercentageForcingRule { LinkId = "VA1" } },
            new HydraPumpControlRule
            {
                Name = "P",
                HindcastForcingRule = new FlowForcingRule { LinkId = "PO1", Input = new ModelForcingRuleFixedValueInput { FixedValue = 2.5 } },
                ForecastForcingRule = new FlowForcingRule { LinkId = "PO1", Input = mixed },
            },
        });

        // Assert.Single requires the definition to produce exactly one file.
        var export = Assert.Single(host.ExportManager.Definitions[HydraRtcConfigurationExportDefinition.FileName].Export(host.EntityStore.All));

        // The fixed side writes 'fixed' and 2.5 with empty ids; the mixed side writes 'mixed',
        // leaves the value empty and joins the series ids with '|'. V's missing hindcast rule
        // leaves its four observation columns empty, and its forecast rule without input keeps
        // only the link id VA1.
        Assert.Equal(
            new[]
            {
                "Name;Observation model entity id;Observation type (fixed/mixed);Observation fixed value;Observation mixed input series ids;"
                + "Forecast model entity id;Forecast type (fixed/mixed);Forecast fixed value;Forecast mixed input series ids",
                $"P;PO1;fixed;2.5;;PO1;mixed;;{series1.Id}|{series2.Id}",
                "V;;;;;VA1;;;",
            },
            export.Lines.Select(l => l.ToString()));
    }

    [Fact]
    public void VariableExportWritesOneLinePerSeriesInputAndNothingForSeriesWithoutInputs()
    {
        using var host = ExampleHost.Start();
        var input1 = new ScalarTimeSeries("I1");
        var input2 = new ScalarTimeSeries("I2");
        // A one-hour HoldTime is written as 3600 seconds and the flag as True.
        var series = new HydraVariableBoundaryConfigurationTimeSeries { VariableId = "QV", SubModel = "SM", DefaultValue = 1.5, UseDefaultvalue = true, HoldTime = TimeSpan.FromHours(1) };
        series.Inputs.Add(input1);
        series.Inputs.Add(input2);
        var variables = new HydraVariableConditionalTimeSeries();
        variables.TimeSeriesCollection.Add(series);
        // This second series has no inputs and so writes no line.
        variables.TimeSeriesCollection.Add(new HydraVariableBoundaryConfigurationTimeSeries { VariableId = "QW", SubModel = "SM" });
        // The 'Unset' configuration has no series collection at all and adds nothing either.
        host.EntityStore.AddRange(new EntityBase[]
        {
            new HydraVariableBoundaryConfiguration { Name = "VB", HydraVariableTimeSeries = variables },
            new HydraVariableBoundaryConfiguration { Name = "Unset" },
        });

        var export = Assert.Single(host.ExportManager.Definitions[HydraVariableConditionalTimeSeriesExportDefinition.FileName].Export(host.EntityStore.All));

        // Each input of QV repeats the configuration name and the series settings, differing only
        // in the series GUID column.
        Assert.Equal(
            new[]
            {
                "Name;Variable id;Sub model;Series GUID;Default value;Use default value;Hold time (seconds)",
                $"VB;QV;SM;{input1.Id};1.5;True;3600",
                $"VB;QV;SM;{input2.Id};1.5;True;3600",
            },
            export.Lines.Select(l => l.ToString()));
    }
}
