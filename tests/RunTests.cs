/*
 * Runs the sample models through the host's run service and unit-tests the writers, rule
 * converters, interval helper and result reader behind it. Run tests import a sample into a fresh
 * host, read its run inputs, run at a fixed time of forecast and compare the files in the run
 * directory with expected text; unit tests build small structures through Model, Node and Link and
 * give a writer one context. Times are UTC, with Start three hours before Tof and End three hours
 * after, so the hour offsets in the files go from -3 to 3. Tests that create directories delete
 * them in finally blocks.
 */
using System.Globalization;
using System.Text;
using FendaVia.Em2s;
using FendaVia.Em2s.Execution;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Influx.Hosting;
using FendaVia.Influx.Hydra.Entities;
using FendaVia.Influx.Hydra.Execution;
using FendaVia.Influx.Hydra.Project;
using FendaVia.Influx.Model.Hydraulic;
using FendaVia.Influx.Model.Hydraulic.Execution;
using Hydra.Example;
using Xunit;

namespace FendaVia.Influx.Hydra.Tests;

/// <summary>Runs of the sample models through the host's side of a run, and the rules the writers and the result reader rest on.</summary>
public class RunTests
{
    private static readonly string Samples = Path.Combine(AppContext.BaseDirectory, "samples");
    /// <summary>
    /// Fixed time of forecast; run files such as the .cmd file are named from it.
    /// </summary>
    private static readonly DateTime Tof = new(2024, 3, 4, 6, 0, 0, DateTimeKind.Utc);
    /// <summary>
    /// Start and End bound a six-hour window centred on Tof.
    /// </summary>
    private static readonly DateTime Start = Tof.AddHours(-3);
    private static readonly DateTime End = Tof.AddHours(3);

    [Fact]
    public void StandardRunWritesEveryInputFileAndConvertsTheRecordedResults()
    {
        using var host = ExampleHost.Start();
        var (_, inputs, directory) = ImportSample(host, "standard", false);
        try
        {
            var runner = RunCommand.CreateRunner(host);
            // The input files keep their formats under a culture with other date and time separators.
            var culture = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            (culture.DateTimeFormat.DateSeparator, culture.DateTimeFormat.TimeSeparator) = (".", ".");
            // The culture is swapped only around Run and restored in finally, so later code and
            // other tests see the original.
            var previousCulture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = culture;
            HydraulicModelRun run;
            try
            {
                run = runner.Run(inputs.RunConfiguration, Tof);
            }
            finally
            {
                CultureInfo.CurrentCulture = previousCulture;
            }

            // Results are read back for the run that Run returned.
            var results = runner.ReadResults(inputs.RunConfiguration, run);

            var runDirectory = run.Execution.RunDirectory;
            // The standard sample's run directory is a folder named RUN.
            Assert.Equal("RUN", Path.GetFileName(runDirectory));
            string Read(string file) => File.ReadAllText(Path.Combine(runDirectory, file)).Replace("\r\n", "\n");
            // Level boundary read at the 30 min input step: every sample gets its own interval.
            Assert.Contains("NOD 'N5'\nIF  ( TIME GT -3.000 ) AND ( TIME LT -2.500 ) THEN ( Z0  168.900 )\nIF  ( TIME GT -2.500 ) AND ( TIME LT -2.000 ) THEN ( Z0  169.000 )\n", Read("Niveaux.ZCRU"));
            // Variables go to VariablesProcedes.dat as CRENEAU series stamped with full times.
            Assert.Contains("set %ZCONS_B1 = CRENEAU\n2024-03-04 03:00:00;169.500\n2024-03-04 05:00:00;169.800\n2024-03-04 07:00:00;169.200\n", Read("VariablesProcedes.dat"));
            // Valve openings become positions (downward clearing, invert 170, roof 171.2); the pump's hindcast limit (1 h) closes its first value.
            Assert.Contains("QMV   'V1'\nZS CRENEAU\n2024-03-04 03:00:00;170.000\n2024-03-04 04:00:00;170.600\n2024-03-04 05:30:00;170.900\n2024-03-04 06:00:00;170.900\n\n"
                            + "QDP   'PMP1'\nQPOMP CRENEAU\n2024-03-04 03:00:00;0.040\n2024-03-04 04:00:00;\n2024-03-04 05:00:00;0.060\n", Read("etats-contraints.cfg"));
            // Rain grid: rows from the north, value scaled by 1.5; the 03:30 step takes the coarser 04:00 image.
            Assert.Contains("'2024-03-04 03:15:00'\n2 1 0.8\n1 2 0.8\n2 2 1.5\n1 3 1.5\n2 3 3.0\n'2024-03-04 03:30:00'\n1 1 1.5\n", Read("travail/2024_03_04_06h00_pluie_radar.txt"));
            // apports_temps_sec.qts is compared whole, fixed-width header included.
            Assert.Equal("*SAPP                    \n   2    1                    \n'ZONE_NORD'     1350     300     1.000     1.000\n'ZONE_SUD'     800     150     1.000     1.000\n", Read("travail/apports_temps_sec.qts"));
            Assert.Contains("debut = 04/03/2024 06:00\n", Read("2024_03_04_06h00.cmd"));
            // tsaveh -2.000 saves the state two hours before Tof, at 04:00, which is where the
            // next run starts.
            Assert.Contains("tsaveh = -2.000\ndate_saveh = 2024 03 04  04 00\n", Read("2024_03_04_06h00.cmd"));
            // Without a previous execution there is no hotstart: rep_ini and the savetr entries
            // are nul or 0.
            Assert.Contains("rep_ini = nul\nhas_savetr = 0\nrep_savetr = nul\ndebut_savetr = nul\nscenario_ref = REFR\n", Read("2024_03_04_06h00.cmd"));

            // N1's flow has 13 values, the first at Start.
            var flow = Assert.Single(results, r => r.ModelElementId == "SM1_NOD_N1" && r.Type == HydraulicModelResultType.Flow);
            Assert.Equal(13, flow.Values.Count);
            Assert.Equal((Start, 0.05), (flow.Values[0].Time, flow.Values[0].Value));
            // V1 is the only element with a Level result, and that result is its opening.
            var opening = Assert.Single(results, r => r.Type == HydraulicModelResultType.Level);
            Assert.Equal("SM1_QMV_V1", opening.ModelElementId);
            Assert.Equal(0.5, opening.Values[0].Value, 3);
        }
        finally
        {
            Directory.Delete(directory, true);
        }
    }

    [Fact]
    public void MagesV1RunWritesStringRulesMesdAndTheVariablesWithTheLevels()
    {
        using var host = ExampleHost.Start();
        var (_, inputs, directory) = ImportSample(host, "magesv1", true);
        try
        {
            var runner = RunCommand.CreateRunner(host);
            var run = runner.Run(inputs.RunConfiguration, Tof);
            var results = runner.ReadResults(inputs.RunConfiguration, run);

            var runDirectory = run.Execution.RunDirectory;
            // The run directory lies directly inside the model's data directory.
            Assert.Equal(directory, Path.GetDirectoryName(runDirectory));
            string Read(string file) => File.ReadAllText(Path.Combine(runDirectory, file)).Replace("\r\n", "\n");
            // MagesV1 writes no VariablesProcedes.dat; its variables go into Niveaux.ZCRU as SET
            // blocks.
            Assert.False(File.Exists(Path.Combine(runDirectory, "VariablesProcedes.dat")));
            // mesd.txt holds hour offsets and values in fixed-width columns.
            Assert.StartsWith("'HY1'\n    -3.000     0.050\n    -2.500     0.050\n    -2.000     0.050\n    -1.500     0.120\n", Read("mesd.txt"));
            var levels = Read("Niveaux.ZCRU");
            Assert.Contains("IF  ( TIME GT -3.000 ) AND ( TIME LT -2.500 ) THEN\n    SET  ZCONS_B1 = 169.800\n\nENDIF\n", levels);
            // The last interval has only a start bound and is open-ended.
            Assert.Contains("IF  ( TIME GT 2.500 ) THEN\n    SET  ZCONS_B1 = 170.200\n", levels);
            Assert.Contains("CLZT 'CLZT1'\nIF  ( TIME GT -3.000 ) AND ( TIME LT -2.500 ) THEN ( Z0  164.000 )\nIF  ( TIME GT -2.500 ) AND ( TIME LT -2.000 ) THEN ( Z0  164.200 )\n", levels);
            var rules = Read("etats-contraints.cfg");
            Assert.Contains("QMV   'QMV1'\nIF  ( TIME GT -3.000 ) AND ( TIME LT -1.000 ) THEN ( ZS  167.100 )\nIF  ( TIME GT -1.000 ) AND ( TIME LT 0.000 ) THEN ( ZS  167.700 )\n", rules);
            Assert.Contains("RGZ   'RG1'\nIF  ( TIME GT 0.000 ) THEN ( ZS  167.600 )\n", rules);
            Assert.Contains("IF  ( TIME GT 1.000 ) AND ( TIME LT 2.500 ) THEN ( QPOMP  0.250 )\n", rules);
            Assert.Contains("QMP   'QMP1'\nIF  ( TIME GT 0.500 ) THEN ( FQPOMP  0.400 )\n", rules);
            // controle_defaut.txt gives RG1 a default ZREGUL from the run start.
            Assert.Contains("RGZ   'RG1'\nIF  ( TIME GT -3.000 ) THEN ( ZREGUL  \"DEFAUT\" )", Read("controle_defaut.txt"));
            // Two BV1 samples in the 03:15 step give their mean; 03:45 takes the coarser 04:00 sample.
            Assert.StartsWith("'BV1'\n2024-03-04 03:00:00;0.000\n2024-03-04 03:15:00;1.000\n2024-03-04 03:30:00;2.400\n2024-03-04 03:45:00;6.000\n", Read("travail/2024_03_04_06h00_SM1.rad"));
            Assert.Equal("SM1   null   HY1   null   1   0.300\n", Read("travail/deroutage.drt"));
            Assert.Contains("cons_crues = ..\\CONS_CRUES.CRU\nrep_ini = nul\nscenario_ini = nul\n", Read("2024_03_04_06h00.cmd"));

            // MagesV1 pressure pipes take the results of their upstream node (CI1 -> N1).
            var pipe = Assert.Single(results, r => r.ModelElementId == "SM1_CI_CI1" && r.Type == HydraulicModelResultType.Flow);
            var node = Assert.Single(results, r => r.ModelElementId == "SM1_NOD_N1" && r.Type == HydraulicModelResultType.Flow);
            Assert.Equal(node.Values.Select(v => v.Value), pipe.Values.Select(v => v.Value));
            Assert.Contains(results, r => r.ModelElementId == "SM1_CLAV_CLAV1");
        }
        finally
        {
            Directory.Delete(directory, true);
        }
    }

    [Fact]
    public void SecondRunStartsFromTheFirstExecutionReadBackFromItsRecord()
    {
        using var host = ExampleHost.Start();
        var (_, inputs, directory) = ImportSample(host, "magesv1", true);
        try
        {
            var runner = RunCommand.CreateRunner(host);
            var first = runner.Run(inputs.RunConfiguration, Tof);
            // The second run is one hour later, so the two runs' windows overlap by five hours.
            var second = runner.Run(inputs.RunConfiguration, Tof.AddHours(1));

            // The previous execution is rebuilt from the first run's record and is a different
            // object from the one the first Run returned.
            var previous = Assert.IsType<HydraModelExecution>(second.Inputs.PreviousExecution);
            Assert.NotSame(first.Execution, previous);
            Assert.Equal((first.Execution.RunNumber, Tof, HydraRunMode.Complex), (previous.RunNumber, previous.ForecastTime, previous.RunMode));
            string Read(string file) => File.ReadAllText(Path.Combine(second.Execution.RunDirectory, file)).Replace("\r\n", "\n");
            var settings = Read("2024_03_04_07h00.cmd");
            // The second run starts from the first one's hotstart: scenario_ini names the first
            // run's files and rep_savetr its run number.
            Assert.Contains($"rep_ini = ..\\hotstart\nscenario_ini = 2024_03_04_06h00\nhas_savetr = 1\nrep_savetr = SAVETR{first.Execution.RunNumber}\ndebut_savetr = 2024 03 04  04 00\n", settings);
            // The first run saved its state where the second starts.
            Assert.Contains("date_saveh = 2024 03 04  04 00", File.ReadAllText(Path.Combine(first.Execution.RunDirectory, "2024_03_04_06h00.cmd")));
            // Tank levels: the last sample within 1h30 of the run start (04:00); none without hotstart.
            Assert.Equal("B1     170.20\nB2     165.40\n", Read("init_bassin.cfg"));
            // The first run had no previous execution, so its init_bassin.cfg is empty.
            Assert.Equal(string.Empty, File.ReadAllText(Path.Combine(first.Execution.RunDirectory, "init_bassin.cfg")));
            // QMV1's rule ran -3 to -1 in the first run (03:00 to 05:00); with Tof an hour later
            // it now runs -3 to -2, still ending at 05:00.
            Assert.Contains("QMV   'QMV1'\nIF  ( TIME GT -3.000 ) AND ( TIME LT -2.000 ) THEN ( ZS  167.100 )\n", Read("etats-contraints.cfg"));
        }
        finally
        {
            Directory.Delete(directory, true);
        }
    }

    [Fact]
    public void IntervalsRunFromOneDistinctTimeToTheNext()
    {
        var (t0, t1, t2) = (Start, Start.AddHours(1), Start.AddHours(2));

        // Unsorted input with a repeated t1 gives the same intervals as sorted distinct times.
        var closed = HydraBoundaryConditionWriterBase.GetAllTimeIntervals(Start, End, new[] { t2, t0, t1, t1 });
        var open = HydraBoundaryConditionWriterBase.GetAllTimeIntervals(Start, End, new[] { t0, t1, t2 }, true);
        var late = HydraBoundaryConditionWriterBase.GetAllTimeIntervals(t2.AddMinutes(30), End, new[] { t0, t1, t2 });

        // The last time opens no interval unless the open flag is set; the flag closes that
        // interval at DateTime.MaxValue in UTC.
        Assert.Equal(new[] { (t0, t1), (t1, t2) }, closed.Select(i => (i.Start, i.End)));
        Assert.Equal(new[] { (t0, t1), (t1, t2), (t2, DateTime.MaxValue.ToUniversalTime()) }, open.Select(i => (i.Start, i.End)));
        // With the window starting 30 minutes after t2, every interval ends before the window and
        // none is returned.
        Assert.Empty(late);
    }

    [Fact]
    public void LevelIntervalsAreCutByTheProlongationLimitOfTheirSide()
    {
        var store = new InMemoryEntityStore();
        var configuration = new HydraLevelBoundaryConfiguration { ProlongationLimit = new DataProlongationLimit { Hindcast = TimeSpan.FromMinutes(30), Forecast = TimeSpan.FromHours(1) } };
        store.Add(configuration);
        var model = Model(new[] { Node("SM1", "CLZT", "Z1") });
        var context = new BoundariesConditionsWriterContext(Tof, Start, End, model.ModelStructure);
        // Samples at -3, -2, +1 and +3 hours from Tof.
        context.Conditions.Add(new HydraulicModelElementBoundariesInput("SM1_CLZT_Z1", configuration.Id,
            Values((Start, 10), (Start.AddHours(1), 11), (Tof.AddHours(1), 12), (End, 13))));

        var text = new HydraLevelBoundaryConditionWriter(store).WriteLevelBoundariesConditions(context).InputContent;

        // The lines match a limit chosen by each interval's end: -3 to -2 ends before Tof and is
        // cut to 30 minutes, -2 to +1 ends after Tof and is cut to one hour, +1 to +3 is cut at
        // +2, and the last sample, at End, opens no interval.
        Assert.Contains("CLZT 'Z1'\n"
                        + "IF  ( TIME GT -3.000 ) AND ( TIME LT -2.500 ) THEN ( Z0  10.000 )\n"
                        + "IF  ( TIME GT -2.000 ) AND ( TIME LT -1.000 ) THEN ( Z0  11.000 )\n"
                        + "IF  ( TIME GT 1.000 ) AND ( TIME LT 2.000 ) THEN ( Z0  12.000 )\n\n", text.Replace("\r\n", "\n"));
    }

    [Fact]
    public void LevelFileFlagsVariablesWrittenByAnySubModel()
    {
        var store = new InMemoryEntityStore();
        var configuration = new HydraVariableBoundaryConfiguration { ProlongationLimit = new DataProlongationLimit { Hindcast = TimeSpan.FromHours(6), Forecast = TimeSpan.FromHours(6) } };
        store.Add(configuration);
        var context = new BoundariesConditionsWriterContext(Tof, Start, End, new HydraulicModelStructure());
        // SM1 has samples at Start and Tof, SM2 only one, at Tof.
        foreach (var (subModel, values) in new[] { ("SM1", Values((Start, 1), (Tof, 2))), ("SM2", Values((Tof, 3))) })
        {
            var input = new HydraulicModelElementBoundariesInput("ZCONS_" + subModel, configuration.Id, values);
            input.AddSubModel(subModel);
            input.AddLevelBoundaryConditionType();
            context.Conditions.Add(input);
        }

        var result = new HydraLevelBoundaryConditionWriter(store).WriteLevelBoundariesConditions(context);

        // SM1's two samples give the interval Start to Tof with its first value.
        Assert.Contains("SET  ZCONS_SM1 = 1.000", result.InputContent);
        // SM2's single sample opens no interval and writes nothing; the flag still holds because
        // SM1 wrote a variable.
        Assert.DoesNotContain("ZCONS_SM2", result.InputContent);
        Assert.True(result.HasAtLeastOneVariable);
    }

    [Fact]
    public void VariableBoundaryWithoutSeriesGivesNoInput()
    {
        var configuration = new HydraRunConfiguration();
        // This configuration has no series collection set.
        configuration.HydraVariableBoundaryConfigurations.Add(new HydraVariableBoundaryConfiguration());
        var startInfo = new HydraModelRunStartInfo { TimeOfForecast = Tof, StartTime = Start, EndTime = End, InputTimeStep = TimeSpan.FromMinutes(30) };

        // Neither the standard builder nor the MagesV1 builder returns a boundary for it.
        Assert.Empty(new HydraBoundariesConditionsBuilder().BuildSpecificBoundariesConditions(startInfo, configuration));
        Assert.Empty(new HydraBoundariesConditionsBuilderMagesV1(configuration).BuildLevelVariableBoundariesConditions(Start, End, Tof, TimeSpan.FromMinutes(30)));
    }

    [Fact]
    public void AFailingPreparationScriptStopsTheRun()
    {
        using var host = ExampleHost.Start();
        var folder = Directory.CreateTempSubdirectory("hydra-run-").FullName;
        // The whole sample tree is copied, including the Templating folder whose script is
        // replaced below.
        foreach (var file in Directory.GetFiles(Path.Combine(Samples, "standard"), "*", SearchOption.AllDirectories))
        {
            var copy = Path.Combine(folder, Path.GetRelativePath(Path.Combine(Samples, "standard"), file));
            Directory.CreateDirectory(Path.GetDirectoryName(copy)!);
            File.Copy(file, copy);
        }

        // The script creates the run directory, then fails before it copies the recorded results.
        File.WriteAllText(Path.Combine(folder, "Templating", "Prepare-Folder.ps1"),
            "param($RunNumber, $Scenario, $TemplatePath, $ModelDirectory)\nNew-Item -ItemType Directory -Force -Path (Join-Path (Join-Path $ModelDirectory $RunNumber) 'RUN') | Out-Null\nexit 3\n");
        // Model names are cut to 20 characters; the GUID part keeps repeated runs of this test
        // apart.
        var name = $"Fail_{Guid.NewGuid():N}"[..20];
        try
        {
            // TextWriter.Null discards the import report.
            var model = ImportCommands.ImportModel(host, name, folder, false, TextWriter.Null);
            var inputs = RunInputs.Read(host, model, Path.Combine(Samples, "standard-run.txt"));

            // Run reports the script's exit code through an InvalidOperationException instead of
            // going on.
            var error = Assert.Throws<InvalidOperationException>(() => RunCommand.CreateRunner(host).Run(inputs.RunConfiguration, Tof));
            Assert.Contains("failed with exit code 3", error.Message);
        }
        finally
        {
            Directory.Delete(folder, true);
            // The model's data directory, named after the model, is removed as well.
            Directory.Delete(Path.Combine(InfluxEnvironment.DataDirectory, "Hydra", name), true);
        }
    }

    [Fact]
    public void VariableValuesHoldUntilTheNextChangeAndCloseWhereTheirLimitEnds()
    {
        var store = new InMemoryEntityStore();
        var configuration = new HydraVariableBoundaryConfiguration { ProlongationLimit = new DataProlongationLimit { Hindcast = TimeSpan.FromHours(6), Forecast = TimeSpan.FromHours(1) } };
        store.Add(configuration);
        // Samples at 02:00 (5), 04:00 (6), 05:00 (6.0004) and 06:00 (7); the six-hour hindcast
        // limit keeps them all.
        var input = new HydraulicModelElementBoundariesInput("ZCONS", configuration.Id,
            Values((Start.AddHours(-1), 5), (Start.AddHours(1), 6), (Start.AddHours(2), 6.0004), (Tof, 7)));
        input.AddSubModel("SM1");
        input.AddGroupName("G");
        var context = new BoundariesConditionsWriterContext(Tof, Start, End, new HydraulicModelStructure());
        context.Conditions.Add(input);

        var text = new HydraBoundaryConditionWriter(store).WriteBoundaryConditions(context);

        // The 5 from before Start is written at 03:00; 6.0004 prints as 6.000, equal to the value
        // before it, so no 05:00 line appears; 7 holds from 06:00 until the one-hour forecast
        // limit closes it at 07:00 with an empty value. The group name G heads the block.
        Assert.EndsWith("! G\n!----------------------------\n\nset %ZCONS = CRENEAU\n2024-03-04 03:00:00;5.000\n2024-03-04 04:00:00;6.000\n2024-03-04 06:00:00;7.000\n2024-03-04 07:00:00;\n\n", text.Replace("\r\n", "\n"));
    }

    [Fact]
    public void TimeRulesMergeEqualNeighboursAndApplyTheLimitsOfTheirSide()
    {
        var pump = Link("SM1", "QD", "PMP1", LinkType.Pump);
        // Hindcast limit one hour, forecast limit 90 minutes.
        var (store, rule, context) = RuleContext(pump, new HydraPumpControlRule { ProlongationLimit = new DataProlongationLimit { Hindcast = TimeSpan.FromHours(1), Forecast = TimeSpan.FromMinutes(90) } });
        // This period starts 30 minutes before Start, so its one-hour limit ends it at 03:30.
        context.ControlRules.Add(Period(pump, ControlRuleType.Discharge, Start.AddMinutes(-30), Start.AddHours(1), 0.1, rule));
        // This 0.2 period and the next touch at Tof and merge into one value from 05:00 to 07:00.
        context.ControlRules.Add(Period(pump, ControlRuleType.Discharge, Start.AddHours(2), Tof, 0.2, rule));
        context.ControlRules.Add(Period(pump, ControlRuleType.Discharge, Tof, Tof.AddHours(1), 0.2, rule));
        // Forecast period 07:00 to 09:00, cut at 08:30 by the 90-minute limit.
        context.ControlRules.Add(Period(pump, ControlRuleType.Discharge, Tof.AddHours(1), End, 0.3, rule));

        var result = new HydraTimeControlRuleConverter(store).ConvertControlRules(context);

        // The gap between 03:30 and 05:00 has no line; each cut end writes an empty value.
        Assert.EndsWith("QDP   'PMP1'\nQPOMP CRENEAU\n"
                        + "2024-03-04 03:00:00;0.100\n2024-03-04 03:30:00;\n"
                        + "2024-03-04 05:00:00;0.200\n"
                        + "2024-03-04 07:00:00;0.300\n2024-03-04 08:30:00;\n\n", result.ControlRulesString.Replace("\r\n", "\n"));
    }

    [Fact]
    public void StringRulesTurnOpeningsIntoGatePositionsAndKeepExternalValues()
    {
        var valve = Link("SM1", "QMV", "V1", LinkType.Valve);
        valve.AddInvertElevation(10);
        valve.AddRoofElevation(12);
        valve.AddClearingMode(ClearingMode.DownwardClearing);
        var pump = Link("SM1", "QMP", "P2", LinkType.Pump);
        // V3 only serves the check that a link whose periods all end before Start is left out.
        var ended = Link("SM1", "QMV", "V3", LinkType.Valve);
        var (store, rule, context) = RuleContext(valve, new HydraValveControlRule
        {
            HindcastForcingRule = new OpeningPercentageForcingRule { LinkId = valve.Id },
            ForecastForcingRule = new AbsolutePositionForcingRule { LinkId = valve.Id },
            ProlongationLimit = new DataProlongationLimit { Hindcast = TimeSpan.FromHours(6), Forecast = TimeSpan.FromHours(6) },
        }, pump, ended);
        // A link whose only period ends before the run start gets no block.
        context.ControlRules.Add(Period(ended, ControlRuleType.Position, Start.AddHours(-3), Start.AddHours(-2), 0.5, rule));
        // This period starts at 02:00, before Start, and is written from -3.000; the opening 0.25
        // on the downward-clearing valve becomes 12 − 0.25 × (12 − 10) = 11.5.
        context.ControlRules.Add(Period(valve, ControlRuleType.Position, Start.AddHours(-1), Tof, 0.25, rule));
        // Forecast periods fall under AbsolutePositionForcingRule, so 11 and 10.2 are kept as
        // given.
        context.ControlRules.Add(Period(valve, ControlRuleType.Position, Tof, Tof.AddHours(1), 11, rule));
        // This period runs to End, so its line has no upper bound.
        context.ControlRules.Add(Period(valve, ControlRuleType.Position, Tof.AddHours(1), End, 10.2, rule));
        // A period without a rule id on a QMP link is written as FQPOMP with its own bounds, -1 to
        // 0.5.
        context.ControlRules.Add(new ControlRuleBase(pump.Id, ControlRuleType.Discharge, Tof.AddHours(-1), Tof.AddMinutes(30), 0.4));

        var text = new HydraStringControlRuleConverter(store).ConvertControlRules(context).ControlRulesString.Replace("\r\n", "\n");

        Assert.Contains("QMV   'V1'\n"
                        + "IF  ( TIME GT -3.000 ) AND ( TIME LT 0.000 ) THEN ( ZS  11.500 )\n"
                        + "IF  ( TIME GT 0.000 ) AND ( TIME LT 1.000 ) THEN ( ZS  11.000 )\n"
                        + "IF  ( TIME GT 1.000 ) THEN ( ZS  10.200 )\n\n", text);
        Assert.Contains("QMP   'P2'\nIF  ( TIME GT -1.000 ) AND ( TIME LT 0.500 ) THEN ( FQPOMP  0.400 )\n", text);
        Assert.DoesNotContain("'V3'", text);
    }

    [Fact]
    public void MagesV1FlowFileGivesHoursFromTheForecastInPaddedColumnsWithTheRunEnd()
    {
        var model = Model(new[] { Node("SM1", "HY", "HY1"), Node("SM1", "HY", "HY2") });
        var context = new BoundariesConditionsWriterContext(Tof, Start, End, model.ModelStructure);
        // HY1 samples at 02:30 (dropped, before Start), 03:00, 07:30 and End.
        context.Conditions.Add(new HydraulicModelElementBoundariesInput("SM1_HY_HY1", Guid.NewGuid(),
            Values((Start.AddMinutes(-30), 9), (Start, 0.05), (Tof.AddMinutes(90), 0.125), (End, 0.07))));
        // HY2's only sample is after End and gives no block in either file.
        context.Conditions.Add(new HydraulicModelElementBoundariesInput("SM1_HY_HY2", Guid.NewGuid(), Values((End.AddHours(1), 1))));

        var mesd = new HydraFlowBoundaryConditionWriterMagesV1(new InMemoryEntityStore()).WriteFlowBoundariesConditions(context);
        var standard = new HydraFlowBoundaryConditionWriter(new InMemoryEntityStore()).WriteFlowBoundariesConditions(context);

        // The MagesV1 file keeps End as its last row, 3.000, while the standard file stops at
        // 07:30.
        Assert.Equal("'HY1'\n    -3.000     0.050\n     1.500     0.125\n     3.000     0.070\n", mesd.Replace("\r\n", "\n"));
        Assert.Equal("'HY1'\n2024-03-04 03:00:00;0.050\n2024-03-04 07:30:00;0.125\n", standard.Replace("\r\n", "\n"));
    }

    [Fact]
    public void StandardRainIsResampledOverTheForecastTimeRoundedToTheRainStep()
    {
        using var host = ExampleHost.Start();
        var catchment = new Catchment { Id = "SM1_BV_BV1" };
        catchment.AddName("BV1");
        catchment.AddSubModel("SM1");
        var model = Model(Array.Empty<Node>(), catchments: new[] { catchment });
        // Rain is resampled to 15-minute steps.
        var configuration = new HydraRunConfiguration { Model = model, RainStep = TimeSpan.FromMinutes(15) };
        // Tof + 7 minutes rounds down to 06:00; one hour back and 30 minutes on give the window
        // 05:00 to 06:30, seven steps.
        var execution = new HydraModelExecution { Model = model, RunNumber = "1", ForecastTime = Tof.AddMinutes(7), Hindcast = TimeSpan.FromHours(1), Forecast = TimeSpan.FromMinutes(30) };
        var context = new HydraInputWriterContext(model, new HydraModelRunStartInfo { TimeOfForecast = execution.ForecastTime }, configuration, execution, null);
        context.RainBoundaries.Add(new HydraulicModelStandardRainBoundariesInput(catchment.Id, Guid.NewGuid(),
            Values((Tof.AddMinutes(-55), 2), (Tof.AddMinutes(-50), 4), (Tof.AddMinutes(-20), 6))));
        // The travail folder is created first, as the writer puts the .rad file there.
        Directory.CreateDirectory(Path.Combine(execution.RunDirectory, "travail"));
        try
        {
            new RainInputWriterFactory().Create(context.RainBoundaries).Write(context);

            // 05:15 holds 3.000, the mean of the 2 at 05:05 and the 4 at 05:10; 05:30 and 05:45
            // both carry 6 from the 05:40 sample; the file name keeps the unrounded 06h07.
            Assert.Equal("'BV1'\n2024-03-04 05:00:00;0.000\n2024-03-04 05:15:00;3.000\n2024-03-04 05:30:00;6.000\n2024-03-04 05:45:00;6.000\n2024-03-04 06:00:00;0.000\n2024-03-04 06:15:00;0.000\n2024-03-04 06:30:00;0.000\n\n",
                File.ReadAllText(Path.Combine(execution.RunDirectory, "travail", "2024_03_04_06h07_SM1.rad")));
        }
        finally
        {
            Directory.Delete(Path.GetDirectoryName(Path.GetDirectoryName(execution.RunDirectory))!, true);
        }
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void ResultFilesAreReadInTheirFormatForTheElementsOfTheirSubModelAndType(bool shortFormat)
    {
        using var host = ExampleHost.Start();
        var node = Node("SM1", "NOD", "N1");
        var pipe = Link("SM1", "PF", "P1", LinkType.Pipe);
        var otherPipe = Link("SM2", "PF", "P1", LinkType.Pipe);
        // otherPipe is also named P1 but sits in SM2, so only the file's sub-model tells the two
        // apart.
        var model = Model(new[] { node }, new[] { pipe, otherPipe });
        var execution = new HydraModelExecution { Model = model, RunNumber = "1" };
        var res = Directory.CreateDirectory(Path.Combine(execution.RunDirectory, "res")).FullName;
        // Hour offsets from Tof, from -1 to +1 in half hours.
        var hours = new[] { -1, -0.5, 0, 0.5, 1 };
        // .w15 carries node flows 1 + h for n1, written in lower case; SM1's .w14 carries N1, X9
        // and P1 at 10 × index + h, and SM2's .w14 carries P1 alone at 100 + h.
        WriteResults(Path.Combine(res, "RUN_SM1.w15"), shortFormat, hours, 1, new[] { "n1" }, (_, h) => 1 + h);
        WriteResults(Path.Combine(res, "RUN_SM1.w14"), shortFormat, hours, 1, new[] { "N1", "X9", "P1" }, (e, h) => 10 * e + h);
        WriteResults(Path.Combine(res, "RUN_SM2.w14"), shortFormat, hours, 0, new[] { "P1" }, (_, h) => 100 + h);
        // The first step of the files falls before the query start.
        var query = new HydraulicReadResultQuery(model, Tof, Tof.AddMinutes(-30), Tof.AddHours(1),
            new[] { new HydraulicReadResultQueryElement(HydraulicModelResultType.Flow, new[] { node }, new[] { pipe, otherPipe }) });
        try
        {
            // ReportStep matches the 30-minute spacing of the files.
            var results = host.GetRunService(typeof(HydraModel)).ReadResults(new HydraRunConfiguration { Model = model, ReportStep = TimeSpan.FromMinutes(30) }, execution, query);

            // At -0.5 h, SM1's P1 is element 2, so 10 × 2 − 0.5 = 19.5; SM2's P1 gives 100 − 0.5 =
            // 99.5; N1 takes the .w15 value 1 − 0.5 = 0.5 rather than its .w14 one.
            Assert.Equal(new[] { (pipe.Id, 19.5), (otherPipe.Id, 99.5), (node.Id, 0.5) }, results.Select(r => (r.ModelElementId, r.Values[0].Value)));
            // The -1 h step precedes the query start and is dropped, leaving four node values.
            Assert.Equal(hours.Skip(1).Select(h => (Tof.AddHours(h), 1 + h)), results[2].Values.Select(v => (v.Time, v.Value)));
        }
        finally
        {
            Directory.Delete(Path.GetDirectoryName(Path.GetDirectoryName(execution.RunDirectory))!, true);
        }
    }

    [Fact]
    public void ConverterGivesGateOpeningsAndVolumeVelocitiesAndMagesV1PipesTheirUpstreamNode()
    {
        var down = Link("SM1", "QMV", "V1", LinkType.Valve);
        var up = Link("SM1", "QMV", "V2", LinkType.Valve);
        foreach (var (valve, mode) in new[] { (down, ClearingMode.DownwardClearing), (up, ClearingMode.UpwardClearing) })
        {
            valve.AddInvertElevation(10);
            valve.AddRoofElevation(12);
            valve.AddClearingMode(mode);
        }

        var free = Link("SM1", "QMK", "K1", LinkType.Pipe);
        free.AddPipeType("PipeWithoutPressure");
        free.Length = 100;
        var pressure = Link("SM1", "CI", "C1", LinkType.Pipe);
        pressure.UpstreamNodeId = "SM1_NOD_N1";
        pressure.Length = 100;
        var model = Model(Array.Empty<Node>(), new[] { down, up, free, pressure });
        var raw = new HydraRunElementResults();
        // The asserted openings match (12 − 11.5) / 2 = 0.25 for downward clearing and (11.5 − 10)
        // / 2 = 0.75 for upward clearing.
        raw.AddResult(new HydraRunElementResult(down.Id, Tof, 1, 2, 3, 11.5));
        raw.AddResult(new HydraRunElementResult(up.Id, Tof, 1, 2, 3, 11.5));
        raw.AddResult(new HydraRunElementResult(free.Id, Tof, 2, 0, 4, 9));
        // The pressure pipe's flow 1.23456 comes out as 1.235, at three decimals.
        raw.AddResult(new HydraRunElementResult(pressure.Id, Tof, 1.23456, 0, 3, 0.75));
        raw.AddResult(new HydraRunElementResult("SM1_NOD_N1", Tof, 7, 0, 3, 0.5));
        var query = new HydraulicReadResultQuery(model, Tof, Tof, Tof, new[]
        {
            new HydraulicReadResultQueryElement(HydraulicModelResultType.Level, null, new[] { down, up, free }),
            new HydraulicReadResultQueryElement(HydraulicModelResultType.EflowVqObs, null, new[] { free, pressure }),
            new HydraulicReadResultQueryElement(HydraulicModelResultType.Flow, null, new[] { pressure }),
        });
        var option = new HydraRunResamplingOption(Tof, Tof, TimeSpan.FromMinutes(5));

        var standard = new HydraResultConverterService().ConvertRunResult(query, raw, option);
        // The same model, switched to MagesV1, converts the same raw results differently.
        model.MagesV1Model = true;
        var magesV1 = new HydraResultConverterService().ConvertRunResult(query, raw, option);

        Assert.Equal(new[] { (down.Id, 0.25), (up.Id, 0.75), (free.Id, 50.0), (pressure.Id, 0.75), (pressure.Id, 1.235) },
            standard.Select(r => (r.ModelElementId, r.Values.Single().Value)));
        // In MagesV1 the pressure pipe's flow is 7.0, the first value of its upstream node N1.
        Assert.Equal(new[] { 50.0, 233.33, 7.0 }, magesV1.Skip(2).Select(r => r.Values.Single().Value));
    }

    /// <summary>
    /// Imports a sample under a unique 20-character name, reads its '&lt;sample&gt;-run.txt' file
    /// and returns the model's data directory, which the caller deletes.
    /// </summary>
    private static (HydraModel Model, RunInputs Inputs, string Directory) ImportSample(StandInHost host, string sample, bool magesV1)
    {
        var name = $"Run{sample}_{Guid.NewGuid():N}"[..20];
        var model = ImportCommands.ImportModel(host, name, Path.Combine(Samples, sample), magesV1, TextWriter.Null);
        var inputs = RunInputs.Read(host, model, Path.Combine(Samples, $"{sample}-run.txt"));
        return (model, inputs, Path.Combine(InfluxEnvironment.DataDirectory, "Hydra", name));
    }

    /// <summary>
    /// Puts the rule into a fresh store and builds a model whose links are link followed by others,
    /// with the fixed Tof, Start and End.
    /// </summary>
    private static (InMemoryEntityStore Store, ModelControlRuleBase Rule, HydraControlRulesConversionContext Context) RuleContext(Link link, ModelControlRuleBase rule, params Link[] others)
    {
        var store = new InMemoryEntityStore();
        store.Add(rule);
        var model = Model(Array.Empty<Node>(), others.Prepend(link).ToArray());
        var startInfo = new HydraModelRunStartInfo { TimeOfForecast = Tof, StartTime = Start, EndTime = End };
        return (store, rule, new HydraControlRulesConversionContext(startInfo, new HydraRunConfiguration { Model = model }));
    }

    /// <summary>
    /// A control period on the link, tied to the rule by the rule's id.
    /// </summary>
    private static ControlRuleBase Period(Link link, ControlRuleType type, DateTime start, DateTime end, double value, EntityBase rule) =>
        new(link.Id, type, start, end, value, rule.Id);

    /// <summary>
    /// Builds a HydraModel around the given elements, with the samples folder as its folder and a
    /// unique name cut to 16 characters.
    /// </summary>
    private static HydraModel Model(Node[] nodes, Link[] links = null, Catchment[] catchments = null)
    {
        var model = new HydraModel { Name = $"Unit_{Guid.NewGuid():N}"[..16], ModelFolder = Samples };
        var structure = new HydraulicModelStructure();
        structure.SetModel(nodes, links, catchments);
        model.ImportModel(structure);
        return model;
    }

    private static Node Node(string subModel, string type, string name) => Element(new Node(), subModel, type, name);

    private static Link Link(string subModel, string type, string name, LinkType linkType) => Element(new Link { Type = linkType }, subModel, type, name);

    /// <summary>
    /// Gives the element the id subModel_type_name plus its name, sub-model and HydraType;
    /// Enum.Parse throws for a type string that is no HydraType member.
    /// </summary>
    private static T Element<T>(T element, string subModel, string type, string name)
        where T : NetworkElement
    {
        element.Id = $"{subModel}_{type}_{name}";
        element.AddName(name);
        element.AddSubModel(subModel);
        element.AddHydraType(Enum.Parse<HydraType>(type));
        return element;
    }

    private static DataSample<double>[] Values(params (DateTime Time, double Value)[] samples) =>
        samples.Select(s => new DataSample<double>(s.Time, s.Value)).ToArray();

    /// <summary>A result file (RUN.md); the long format doubles the size of each part.</summary>
    private static void WriteResults(string path, bool shortFormat, double[] hours, int nodes, string[] names, Func<int, double, double> flow)
    {
        // Header: three ints (steps, node count, link count) padded to 16 bytes short or 32 long;
        // each name then takes 16 or 32 bytes; each step has a float hour and a float per element,
        // each padded to 16 or 32 bytes.
        using var writer = new BinaryWriter(File.Create(path));
        writer.Write(hours.Length);
        writer.Write(nodes);
        // The names after the first nodes entries are counted as links.
        writer.Write(names.Length - nodes);
        writer.Write(new byte[shortFormat ? 4 : 20]);
        foreach (var name in names)
        {
            writer.Write(Encoding.ASCII.GetBytes(name.PadRight(shortFormat ? 16 : 24)));
            if (!shortFormat)
            {
                writer.Write(new byte[8]);
            }
        }

        foreach (var hour in hours)
        {
            writer.Write((float)hour);
            writer.Write(new byte[shortFormat ? 12 : 28]);
            for (var element = 0; element < names.Length; element++)
            {
                // flow receives the element's index in names and the hour.
                writer.Write((float)flow(element, hour));
                writer.Write(new byte[shortFormat ? 12 : 28]);
            }
        }
    }
}
