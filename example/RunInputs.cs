/*
 * Reads a semicolon-separated run input text and turns it into the host's entities and reroutings
 * for an imported model. Parse collects every non-blank, non-'#' line as a Row that keeps its
 * source and line number, then a Builder consumes the rows. Build first rejects any unknown row
 * kind, then applies config and limit rows before storing the run configuration, so rain scale,
 * tank ageing and prolongation limits are set before the build steps read them. Each step then
 * groups its rows by resolved element or group and stores configurations and series through Store,
 * which feeds both the host's entity store and the result list. Limits are removed from a shared
 * dictionary as they are used, and any limit left at the end is an error.
 */
using System.Globalization;
using FendaVia.Em2s;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Influx.Entities;
using FendaVia.Influx.Hosting;
using FendaVia.Influx.Hydra.Entities;
using FendaVia.Influx.Hydra.Project;
using FendaVia.Influx.Model.Hydraulic;
using FendaVia.Influx.SpecializedRepositories;

namespace Hydra.Example;

/// <summary>
/// The run input file of a Hydra model: the run configuration and everything a run reads, built as
/// the host's entities (stored in the host's entity store, parented to the model) and reroutings
/// (saved in the host's rerouting manager).
/// </summary>
/// <remarks>
/// A text file, one row per line, fields separated by ';'. Empty lines and lines starting with '#'
/// are skipped. Times are UTC, ISO 8601 (2024-03-04T06:00:00Z); durations are [d.]hh:mm[:ss];
/// numbers use '.'. An element is a node, link or catchment of the imported model, given by its id
/// (SUB_NOD_N1), its Hydra name (N1) when that is unique, or sub-model/name (SUB/N1).
/// Rows (samples of a series are one row each, in any order):
///   config;key;value         name, hindcast, forecast, inputstep, rainstep, reportstep,
///                            hotstartsaveoffset, timeout, scheduler (durations), profile (the model's
///                            executable profile), initialization (Hotstart|Coldstart), rainscale,
///                            tankmaxageing
///   runmode;time;mode        Network|Complex from that time (the run configuration's complex-mode series)
///   rain;catchment;time;v    standard rain (mm/h) of a catchment
///   raingrid;time;grid       rain grid (mm/h): rows north first, separated by '/', cells by spaces, '-' no data
///   flow;node;time;v         flow boundary of a node (m3/s)
///   level;node;time;v        level boundary of a node (m)
///   variable;group;submodel;variable;time;v   Hydra variable boundary (group = configuration name)
///   condition;group;operator;threshold;time;v the group applies when its condition series compares
///                            true (operator: Equal, NotEqual, GreaterThan, ... of BoundaryConditionOperator)
///   valve;link;hindcast|forecast;position|opening;time|fixed;v   valve control rule forcing
///   pump;link;hindcast|forecast;flow;time|fixed;v                pump control rule forcing
///                            ("fixed" gives a constant input instead of a series)
///   limit;level|variable|valve|pump;node|group|link;hindcast;forecast   data prolongation limits
///   dwf;area;max age (days);default waste water;default infiltration     dry weather inflow of an area (m3)
///   dwfvolume;area;wastewater|infiltration;time;v                        measured volume of an area
///   tank;storage tank;time;level                                         storage tank initial level
///   rerouting;submodel;node;destination submodel|-;destination node|-;mode;value;start;end
/// </remarks>
public sealed class RunInputs
{
    /// <summary>
    /// Every time, number and duration is parsed with the invariant culture, so '.' is the decimal
    /// separator whatever the machine's culture.
    /// </summary>
    private static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

    private readonly List<EntityBase> entities = new();
    /// <summary>
    /// Filled by BuildReroutings right after each rerouting is saved in the host, so it holds
    /// exactly the reroutings that reached the host.
    /// </summary>
    private readonly List<Rerouting> reroutings = new();

    /// <summary>
    /// Only the Builder creates instances, and it fills the two lists directly.
    /// </summary>
    private RunInputs(HydraModel model, HydraRunConfiguration runConfiguration)
    {
        Model = model;
        RunConfiguration = runConfiguration;
    }

    /// <summary>The model the inputs are for.</summary>
    public HydraModel Model { get; }

    /// <summary>The run configuration (parent: the model), with every configuration below attached to it.</summary>
    public HydraRunConfiguration RunConfiguration { get; }

    /// <summary>Every entity the load stored, in the order stored (the run configuration first).</summary>
    public IReadOnlyList<EntityBase> Entities => entities;

    /// <summary>The reroutings saved in the host's rerouting manager.</summary>
    public IReadOnlyList<Rerouting> Reroutings => reroutings;

    /// <summary>The control rules of the run configuration.</summary>
    public IEnumerable<ModelControlRuleBase> ControlRules => RunConfiguration.ControlRules;

    /// <summary>Reads a run input file for an imported model; returns its run configuration.</summary>
    public static HydraRunConfiguration Load(StandInHost host, HydraModel model, string path) => Read(host, model, path).RunConfiguration;

    /// <summary>Reads a run input file for an imported model.</summary>
    public static RunInputs Read(StandInHost host, HydraModel model, string path)
    {
        // Checked before StreamReader so a null path fails as an argument error; the reader is
        // disposed after Parse returns, which is safe because Parse reads every line before
        // building.
        ArgumentNullException.ThrowIfNull(path);
        using var reader = new StreamReader(path);
        // Only the file name, not the full path, goes into error messages.
        return Parse(host, model, reader, Path.GetFileName(path));
    }

    /// <summary>Reads run inputs; <paramref name="source"/> names them in error messages.</summary>
    public static RunInputs Parse(StandInHost host, HydraModel model, TextReader reader, string source = "run inputs")
    {
        ArgumentNullException.ThrowIfNull(host);
        ArgumentNullException.ThrowIfNull(model);
        ArgumentNullException.ThrowIfNull(reader);
        // Find, FindNode and the sub-model set all read the model structure, so a model without
        // one is refused before any row is read.
        if (model.ModelStructure == null)
        {
            throw new InvalidOperationException($"The model '{model.Name}' has no structure: import its folder first.");
        }

        var rows = new List<Row>();
        var number = 0;
        for (var line = reader.ReadLine(); line != null; line = reader.ReadLine())
        {
            number++;
            var text = line.Trim();
            if (text.Length > 0 && text[0] != '#')
            {
                // There is no quoting, so a field cannot contain ';'; empty fields are kept, so
                // "rain;C1;;5" gives four fields with an empty third one.
                rows.Add(new Row(source, number, text.Split(';').Select(f => f.Trim()).ToArray()));
            }
        }

        // All rows are collected first so Build can check every row kind before storing anything;
        // errors found later by a build step are thrown after earlier entities and reroutings have
        // already reached the host.
        return new Builder(host, model, rows).Build();
    }

    private sealed record Row(string Source, int Line, string[] Fields)
    {
        /// <summary>
        /// Lower-cased so "Rain" and "rain" select the same builder step; the original text stays
        /// in Fields[0] for messages.
        /// </summary>
        public string Kind => Fields[0].ToLowerInvariant();

        /// <summary>
        /// A missing field becomes a located FormatException instead of an index error; the message
        /// counts fields from 1 including the kind, so a missing index 2 reports "field 3".
        /// </summary>
        public string this[int index] => index < Fields.Length ? Fields[index] : throw Error($"field {index + 1} is missing");

        /// <summary>
        /// The count includes the kind field and the message leaves it out: Expect(3) on
        /// "config;name" reports "'config' takes 2 fields, found 1".
        /// </summary>
        public void Expect(int count)
        {
            if (Fields.Length != count)
            {
                throw Error($"'{Fields[0]}' takes {count - 1} fields, found {Fields.Length - 1}");
            }
        }

        public DateTime Time(int index)
        {
            // A time without a zone is taken as UTC and one with an offset is converted, so
            // "2024-03-04T07:00:00+01:00" yields 06:00 UTC.
            if (!DateTime.TryParse(this[index], Invariant, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out var time))
            {
                throw Error($"'{this[index]}' is not a UTC time");
            }

            return time;
        }

        public double Number(int index)
        {
            // NumberStyles.Float allows a sign, a decimal point and an exponent such as "1e-3",
            // but no thousands separators.
            if (!double.TryParse(this[index], NumberStyles.Float, Invariant, out var value))
            {
                throw Error($"'{this[index]}' is not a number");
            }

            return value;
        }

        public TimeSpan Duration(int index)
        {
            // "1.06:00" is one day and six hours and "06:00" is six hours; a bare integer such as
            // "6" parses as six days.
            if (!TimeSpan.TryParse(this[index], Invariant, out var value))
            {
                throw Error($"'{this[index]}' is not a duration ([d.]hh:mm[:ss])");
            }

            return value;
        }

        public T Enum<T>(int index)
            where T : struct, Enum
        {
            // TryParse ignores case and also accepts numeric text, so IsDefined is needed to
            // refuse a number such as "99" that names no member.
            if (!System.Enum.TryParse<T>(this[index], true, out var value) || !System.Enum.IsDefined(value))
            {
                throw Error($"'{this[index]}' is not one of {string.Join(", ", System.Enum.GetNames<T>())}");
            }

            return value;
        }

        /// <summary>
        /// An empty field and "-" both mean no value; a field that is absent altogether still
        /// throws through the indexer.
        /// </summary>
        public string Optional(int index) => this[index] is "" or "-" ? null : this[index];

        /// <summary>
        /// Returns the exception rather than throwing it, so callers write "throw row.Error(...)"
        /// and the compiler sees the branch end.
        /// </summary>
        public FormatException Error(string message) => new($"{Source}, line {Line}: {message}.");
    }

    /// <summary>
    /// Holds the state of a single load: the rows, the run configuration under construction, the
    /// pending limits and the settings that later steps read.
    /// </summary>
    private sealed class Builder
    {
        private readonly StandInHost host;
        private readonly HydraModel model;
        private readonly List<Row> rows;
        private readonly RunInputs result;
        /// <summary>
        /// "Run" stays the name unless a config name row replaces it.
        /// </summary>
        private readonly HydraRunConfiguration runConfiguration = new() { Name = "Run" };
        /// <summary>
        /// Keyed "kind element", such as "level N1", ignoring case; entries are removed as they are
        /// used, so what remains at the end names limits that nothing used.
        /// </summary>
        private readonly Dictionary<string, DataProlongationLimit> limits = new(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// The default factor when no rainscale row is given; only BuildRainGrid reads it, so
        /// standard rain rows are never scaled by it.
        /// </summary>
        private double rainScale = 1;
        /// <summary>
        /// The default when no tankmaxageing row is given; every storage tank condition gets the
        /// same value.
        /// </summary>
        private TimeSpan tankMaxAgeing = TimeSpan.FromHours(1);

        public Builder(StandInHost host, HydraModel model, List<Row> rows)
        {
            this.host = host;
            this.model = model;
            this.rows = rows;
            result = new RunInputs(model, runConfiguration);
        }

        private HydraulicModelStructure Structure => model.ModelStructure;

        public RunInputs Build()
        {
            // Any new row kind must be added here as well as given a build step, or its rows are
            // rejected.
            var known = new[] { "config", "runmode", "rain", "raingrid", "flow", "level", "variable", "condition", "valve", "pump", "limit", "dwf", "dwfvolume", "tank", "rerouting" };
            // Only the first unknown row is reported, and nothing has been stored yet when it is
            // thrown.
            var unknown = rows.FirstOrDefault(r => !known.Contains(r.Kind));
            if (unknown != null)
            {
                throw unknown.Error($"unknown row kind '{unknown.Fields[0]}' (one of {string.Join(", ", known)})");
            }

            // Config and limit rows are applied before any build step because those steps read
            // rainScale, tankMaxAgeing and the limits dictionary.
            runConfiguration.Model = model;
            // Rows are applied in file order, so a later row for the same key overwrites an
            // earlier one.
            Of("config").ForEach(ApplySetting);
            Of("limit").ForEach(ReadLimit);
            // Stored before every step so it is first in Entities; each step's Store calls follow
            // in the order below.
            Store(runConfiguration);

            BuildRunMode();
            BuildStandardRain();
            BuildRainGrid();
            BuildFlowBoundaries();
            BuildLevelBoundaries();
            BuildVariableBoundaries();
            BuildControlRules();
            BuildDryWeatherInflow();
            BuildStorageTankLevels();
            BuildReroutings();

            // A key left here matched no element or group that its kind's step resolved; for
            // example "limit;level;N9;..." with no level row for N9.
            var unused = limits.Keys.FirstOrDefault();
            if (unused != null)
            {
                throw new FormatException($"A prolongation limit is given for '{unused}', which has no row of its kind.");
            }

            return result;
        }

        /// <summary>
        /// Lazy and re-run on each call; several steps call it twice and enumerate the rows again.
        /// </summary>
        private IEnumerable<Row> Of(string kind) => rows.Where(r => r.Kind == kind);

        private void ApplySetting(Row row)
        {
            row.Expect(3);
            // Setting keys ignore case.
            switch (row[1].ToLowerInvariant())
            {
                case "name": runConfiguration.Name = row[2]; break;
                case "hindcast": runConfiguration.Hindcast = row.Duration(2); break;
                case "forecast": runConfiguration.Forecast = row.Duration(2); break;
                case "inputstep": runConfiguration.InputTimeStep = row.Duration(2); break;
                case "rainstep": runConfiguration.RainStep = row.Duration(2); break;
                case "reportstep": runConfiguration.ReportStep = row.Duration(2); break;
                case "hotstartsaveoffset": runConfiguration.HotstartSaveOffset = row.Duration(2); break;
                case "timeout": runConfiguration.Timeout = row.Duration(2); break;
                // Each scheduler row builds a new scheduler object, so only the last one counts.
                case "scheduler": runConfiguration.InfluxScheduler = new InfluxScheduler { Period = new SchedulerPeriod { TimeSpan = row.Duration(2) } }; break;
                case "initialization": runConfiguration.Initialization = row.Enum<RunInitialization>(2); break;
                // Written to the model itself, not to the run configuration.
                case "profile": model.ExecutableProfileName = row[2]; break;
                case "rainscale": rainScale = row.Number(2); break;
                case "tankmaxageing": tankMaxAgeing = row.Duration(2); break;
                default: throw row.Error($"unknown setting '{row[1]}'");
            }
        }

        private void ReadLimit(Row row)
        {
            row.Expect(5);
            // The element or group text in field 3 is kept as written; the dictionary's
            // case-insensitive comparer does the matching.
            var kind = row[1].ToLowerInvariant();
            if (kind is not ("level" or "variable" or "valve" or "pump"))
            {
                throw row.Error($"a prolongation limit is for level, variable, valve or pump, not '{row[1]}'");
            }

            // A second limit row for the same kind and name overwrites the first.
            limits[$"{kind} {row[2]}"] = new DataProlongationLimit { Hindcast = row.Duration(3), Forecast = row.Duration(4) };
        }

        /// <summary>The limit given for an element or group of a kind (given by any of its names), taken once.</summary>
        private DataProlongationLimit TakeLimit(string kind, params string[] names)
        {
            // Names are tried in the order given and null names, from elements without a name, are
            // skipped; only the first match is removed, so limits given for one element under both
            // its id and its name leave one behind and fail the leftover check.
            foreach (var name in names.Where(n => n != null))
            {
                if (limits.Remove($"{kind} {name}", out var limit))
                {
                    return limit;
                }
            }

            return null;
        }

        private void BuildRunMode()
        {
            var modes = Of("runmode").ToList();
            if (modes.Count == 0)
            {
                return;
            }

            // The series is parented to the run configuration and stored before its samples are
            // added.
            var series = Series<ScalarTimeSeries>("Use complex mode", runConfiguration);
            foreach (var row in modes)
            {
                row.Expect(3);
                // Complex maps to 1 and any other defined mode to 0.
                series.Add(row.Time(1), row.Enum<FendaVia.Influx.Hydra.HydraRunMode>(2) == FendaVia.Influx.Hydra.HydraRunMode.Complex ? 1 : 0);
            }

            runConfiguration.UseComplexModeTimeSeries = series;
        }

        private void BuildStandardRain()
        {
            // Each row's catchment is resolved here, so an unknown or ambiguous one throws;
            // grouping by id puts "C1" and "SUB/C1" in one group when both resolve to the same
            // catchment.
            var byCatchment = Of("rain").GroupBy(r => Find(Structure.Catchments, r, 1, "catchment").Id).ToList();
            if (byCatchment.Count == 0)
            {
                return;
            }

            // One configuration holds every catchment and is created only when there is at least
            // one rain row.
            var configuration = Element(new RainBoundaryConfiguration { Name = "Rain" });
            foreach (var group in byCatchment)
            {
                var input = new RainBoundaryCatchmentTimeSeries { CatchmentId = group.Key };
                // Time is field 3 and value field 4, so each rain row must have exactly four
                // fields.
                input.Inputs.Add(SampledSeries($"Rain {group.Key}", configuration, group, 2));
                configuration.TimeSeriesCollection.Add(input);
            }

            runConfiguration.RainBoundaryConfigurations.Add(configuration);
        }

        private void BuildRainGrid()
        {
            var grids = Of("raingrid").ToList();
            if (grids.Count == 0)
            {
                return;
            }

            // The scale is stored on the configuration as a property; the grid values themselves
            // are kept as written.
            var configuration = Element(new HydraRainBoundaryConfiguration { Name = "Rain grid", RainDataScale = rainScale });
            var series = Series<SpatialTimeSeries>("Rain grid", configuration);
            foreach (var row in grids)
            {
                row.Expect(3);
                series.Add(row.Time(1), ParseGrid(row, 2));
            }

            configuration.RainTimeSeries = series;
            runConfiguration.HydraRainBoundaryConfigurations.Add(configuration);
        }

        /// <summary>Rows north first: the last row written is y = 0 (the grid counts rows from the south).</summary>
        private static SpatialField ParseGrid(Row row, int index)
        {
            // Cells are split on spaces with empty entries removed, so several spaces between
            // cells count as one.
            var lines = row[index].Split('/').Select(l => l.Split(' ', StringSplitOptions.RemoveEmptyEntries)).ToArray();
            // Split always returns at least one row, so lines[0] exists; an empty grid field gives
            // one row with no cells and is refused here.
            if (lines.Any(l => l.Length != lines[0].Length) || lines[0].Length == 0)
            {
                throw row.Error("every row of a rain grid needs the same number of cells");
            }

            // Sized as cells per row by number of rows, matching the field[x, y] indexing below.
            var field = new SpatialField(lines[0].Length, lines.Length);
            for (var r = 0; r < lines.Length; r++)
            {
                for (var x = 0; x < lines[r].Length; x++)
                {
                    var cell = lines[r][x];
                    if (cell != "-" && !double.TryParse(cell, NumberStyles.Float, Invariant, out _))
                    {
                        throw row.Error($"'{cell}' is not a rain value");
                    }

                    // Flips the rows: with three rows written, the first (north) goes to y = 2 and
                    // the last to y = 0; "-" becomes a null cell.
                    field[x, lines.Length - 1 - r] = cell == "-" ? null : double.Parse(cell, Invariant);
                }
            }

            return field;
        }

        private void BuildFlowBoundaries()
        {
            // One flow configuration per resolved node; flow rows take no prolongation limit,
            // since a limit row cannot name the flow kind.
            foreach (var group in Of("flow").GroupBy(r => Find(Structure.Nodes, r, 1, "node")))
            {
                var node = group.Key;
                // Falls back to the id for a node that has no name.
                var configuration = Element(new HydraFlowBoundaryConfiguration { Name = $"Flow {node.GetName() ?? node.Id}" });
                var input = new BoundaryNodeTimeSeries { NodeId = node.Id };
                input.Inputs.Add(SampledSeries(configuration.Name, configuration, group, 2));
                configuration.FlowBoundaryConditionalTimeSeries.TimeSeriesCollection.Add(input);
                runConfiguration.FlowBoundaryConfigurations.Add(configuration);
            }
        }

        private void BuildLevelBoundaries()
        {
            foreach (var group in Of("level").GroupBy(r => Find(Structure.Nodes, r, 1, "node")))
            {
                var node = group.Key;
                var configuration = Element(new HydraLevelBoundaryConfiguration
                {
                    Name = $"Level {node.GetName() ?? node.Id}",
                    ProlongationLimit = TakeLimit("level", node.Id, node.GetName(), $"{node.GetSubModel()}/{node.GetName()}"),
                });
                var input = new BoundaryNodeTimeSeries { NodeId = node.Id };
                input.Inputs.Add(SampledSeries(configuration.Name, configuration, group, 2));
                configuration.LevelBoundaryConditionalTimeSeries.TimeSeriesCollection.Add(input);
                runConfiguration.LevelBoundaryConfigurations.Add(configuration);
            }
        }

        private void BuildVariableBoundaries()
        {
            // Sub-models are compared exactly, with case, unlike Find, which ignores case.
            var subModels = Structure.Nodes.Cast<NetworkElement>().Concat(Structure.Links).Concat(Structure.Catchments)
                .Select(e => e.GetSubModel()).Where(s => s != null).ToHashSet(StringComparer.Ordinal);
            // Condition rows are matched to variable groups by exact group name.
            var conditions = Of("condition").ToLookup(r => r[1], StringComparer.Ordinal);
            // The group name becomes the configuration name, which the orphan check below relies
            // on.
            foreach (var group in Of("variable").GroupBy(r => r[1], StringComparer.Ordinal))
            {
                var configuration = Element(new HydraVariableBoundaryConfiguration
                {
                    Name = group.Key,
                    ProlongationLimit = TakeLimit("variable", group.Key),
                    HydraVariableTimeSeries = new HydraVariableConditionalTimeSeries(),
                });
                // One series per sub-model and variable pair in the group; time is field 5 and
                // value field 6, so these rows need six fields.
                foreach (var variable in group.GroupBy(r => (SubModel: r[2], Variable: r[3])))
                {
                    if (!subModels.Contains(variable.Key.SubModel))
                    {
                        throw variable.First().Error($"no sub-model '{variable.Key.SubModel}' in model '{model.Name}'");
                    }

                    var input = new HydraVariableBoundaryConfigurationTimeSeries { SubModel = variable.Key.SubModel, VariableId = variable.Key.Variable };
                    input.Inputs.Add(SampledSeries($"{group.Key} {variable.Key.Variable}", configuration, variable, 4));
                    configuration.HydraVariableTimeSeries.TimeSeriesCollection.Add(input);
                }

                // A group without condition rows gets a null condition.
                configuration.HydraVariableTimeSeries.ConditionalTimeSeries = BuildCondition(configuration, conditions[group.Key].ToList());
                runConfiguration.HydraVariableBoundaryConfigurations.Add(configuration);
            }

            // Finds condition rows whose group produced no variable configuration, comparing
            // against the names set from the group keys above.
            var orphan = Of("condition").FirstOrDefault(r => runConfiguration.HydraVariableBoundaryConfigurations.All(c => c.Name != r[1]));
            if (orphan != null)
            {
                throw orphan.Error($"no variable row of group '{orphan[1]}'");
            }
        }

        private BoundaryConditionalTimeSeries BuildCondition(EntityBase owner, List<Row> condition)
        {
            if (condition.Count == 0)
            {
                return null;
            }

            // Every condition row needs six fields, and all of them must share one operator and
            // threshold since the result keeps a single pair.
            condition.ForEach(r => r.Expect(6));
            var first = condition[0];
            // The operator text is compared ignoring case before being parsed, so "greaterthan"
            // and "GreaterThan" agree.
            var different = condition.FirstOrDefault(r => !r[2].Equals(first[2], StringComparison.OrdinalIgnoreCase) || r.Number(3) != first.Number(3));
            if (different != null)
            {
                throw different.Error($"the condition of group '{first[1]}' has another operator or threshold on line {first.Line}");
            }

            var series = Series<ScalarTimeSeries>($"{owner.Name} condition", owner);
            condition.ForEach(r => series.Add(r.Time(4), r.Number(5)));
            // The operator is parsed only from the first row, after the series has been stored.
            return new BoundaryConditionalTimeSeries { Operator = first.Enum<BoundaryConditionOperator>(2), Threshold = first.Number(3), TimeSeries = series };
        }

        private void BuildControlRules()
        {
            // Created for every load but stored only when at least one rule is added to it.
            var group = new ModelControlRuleGroup { Name = "Control rules" };
            // Valve rows are handled before pump rows, so valve rules come first in the group; a
            // link with both kinds of rows gets two rules.
            foreach (var kind in new[] { "valve", "pump" })
            {
                foreach (var byLink in Of(kind).GroupBy(r => Find(Structure.Links, r, 1, "link")))
                {
                    var link = byLink.Key;
                    ModelControlRuleBase rule = kind == "valve"
                        ? new HydraValveControlRule { ProlongationLimit = TakeLimit(kind, link.Id, link.GetName(), $"{link.GetSubModel()}/{link.GetName()}") }
                        : new HydraPumpControlRule { ProlongationLimit = TakeLimit(kind, link.Id, link.GetName(), $"{link.GetSubModel()}/{link.GetName()}") };
                    rule.Name = $"{(kind == "valve" ? "Valve" : "Pump")} {link.GetName() ?? link.Id}";
                    // Stored before its forcing rules so that their series, parented to the rule,
                    // follow it in Entities.
                    Element(rule);
                    // Grouping by the lower-cased phase gives each rule at most one hindcast and
                    // one forecast forcing rule.
                    foreach (var part in byLink.GroupBy(r => r[2].ToLowerInvariant()))
                    {
                        var forcingRule = BuildForcingRule(kind, rule, link, part.ToList());
                        if (part.Key == "hindcast")
                        {
                            rule.HindcastForcingRule = forcingRule;
                        }
                        else if (part.Key == "forecast")
                        {
                            rule.ForecastForcingRule = forcingRule;
                        }
                        else
                        {
                            throw part.First().Error($"a forcing rule is for hindcast or forecast, not '{part.First()[2]}'");
                        }
                    }

                    group.ControlRules.Add(rule);
                }
            }

            if (group.ControlRules.Count > 0)
            {
                runConfiguration.ControlRuleGroups.Add(Element(group));
            }
        }

        private ModelForcingRuleBase BuildForcingRule(string kind, ModelControlRuleBase rule, Link link, List<Row> part)
        {
            // Every row of one phase needs six fields and the same value kind, ignoring case; a
            // mix is reported at the phase's first row.
            part.ForEach(r => r.Expect(6));
            var first = part[0];
            var valueKind = first[3].ToLowerInvariant();
            if (part.Any(r => !r[3].Equals(first[3], StringComparison.OrdinalIgnoreCase)))
            {
                throw first.Error($"the {first[2]} rule of '{first[1]}' mixes kinds of values");
            }

            // A valve takes position or opening values and a pump only flow, so
            // "pump;P1;forecast;position;..." is refused here.
            ModelForcingRuleBase forcingRule = (kind, valueKind) switch
            {
                ("valve", "position") => new AbsolutePositionForcingRule(),
                ("valve", "opening") => new OpeningPercentageForcingRule(),
                ("pump", "flow") => new FlowForcingRule(),
                _ => throw first.Error($"a {kind} rule takes {(kind == "valve" ? "position or opening" : "flow")} values, not '{first[3]}'"),
            };
            forcingRule.LinkId = link.Id;

            // "fixed" in the time field makes a constant: "valve;V1;forecast;opening;fixed;50"
            // gives a fixed value of 50, and it must be the phase's only row.
            var fixedRows = part.Where(r => r[4].Equals("fixed", StringComparison.OrdinalIgnoreCase)).ToList();
            if (fixedRows.Count > 0)
            {
                if (part.Count > 1)
                {
                    throw first.Error($"a fixed {first[2]} rule of '{first[1]}' takes one row");
                }

                forcingRule.Input = new ModelForcingRuleFixedValueInput { FixedValue = first.Number(5) };
                return forcingRule;
            }

            var input = new ModelForcingRuleMixedInput();
            // Time is field 5 and value field 6; the series is named after the rule and phase,
            // such as "Valve V1 forecast".
            input.ModelMixedInput.Inputs.Add(SampledSeries($"{rule.Name} {first[2].ToLowerInvariant()}", rule, part, 4, valueIndex: 5));
            forcingRule.Input = input;
            return forcingRule;
        }

        private void BuildDryWeatherInflow()
        {
            var areas = Of("dwf").ToList();
            var volumes = Of("dwfvolume").ToList();
            // Created when either kind of row exists, so volume rows without any dwf row reach the
            // orphan check and fail there.
            if (areas.Count == 0 && volumes.Count == 0)
            {
                return;
            }

            var configuration = Element(new DryWeatherInflowConfiguration { Name = "Dry weather inflow" });
            foreach (var row in areas)
            {
                row.Expect(5);
                // Area names are compared exactly, with case, both here and when matching volume
                // rows.
                if (configuration.Elements.Any(e => e.AreaName == row[1]))
                {
                    throw row.Error($"the area '{row[1]}' is given twice");
                }

                var element = new DryWeatherInflowElementConfiguration
                {
                    AreaName = row[1],
                    MaximumAgeOfTheDataDays = (int)row.Number(2),
                    DefaultWasteWaterVolume = row.Number(3),
                    DefaultInfiltrationWaterVolume = row.Number(4),
                };
                // Volume rows are grouped by lower-cased kind; each row needs five fields, with
                // time in field 4 and value in field 5.
                foreach (var byKind in volumes.Where(v => v[1] == row[1]).GroupBy(v => v[2].ToLowerInvariant()))
                {
                    var series = SampledSeries($"{row[1]} {byKind.Key}", configuration, byKind.ToList(), 3, expect: 5);
                    switch (byKind.Key)
                    {
                        case "wastewater": element.WasteWaterVolumeTimeSeries = series; break;
                        case "infiltration": element.InfiltrationWaterVolumeTimeSeries = series; break;
                        // An unknown volume kind is refused after its series has been stored.
                        default: throw byKind.First().Error($"a volume is wastewater or infiltration, not '{byKind.First()[2]}'");
                    }
                }

                configuration.Elements.Add(element);
            }

            // Volume rows whose area has no dwf row are refused.
            var orphan = volumes.FirstOrDefault(v => configuration.Elements.All(e => e.AreaName != v[1]));
            if (orphan != null)
            {
                throw orphan.Error($"no dwf row of area '{orphan[1]}'");
            }

            runConfiguration.DryWeatherInflowConfiguration = configuration;
        }

        private void BuildStorageTankLevels()
        {
            // Only storage nodes are candidates, so naming an existing node of another type
            // reports no such storage tank.
            var tanks = Of("tank").GroupBy(r => Find(Structure.Nodes.Where(n => n.Type == NodeType.Storage), r, 1, "storage tank")).ToList();
            if (tanks.Count == 0)
            {
                return;
            }

            var conditions = Element(new HydraStorageTankLevelInitialConditions { Name = "Storage tank levels" });
            foreach (var tank in tanks)
            {
                var condition = new HydraStorageTankLevelInitialCondition { Name = tank.Key.GetName() ?? tank.Key.Id };
                condition.LevelInput.MaxAgeing = tankMaxAgeing;
                // The level samples are parented to the shared conditions entity, not to the
                // individual tank condition.
                condition.LevelInput.Inputs.Add(SampledSeries($"Level {condition.Name}", conditions, tank, 2));
                conditions.StorageTankLevelsInitialConditions.Add(condition);
            }

            runConfiguration.HydraStorageTankLevelInitialConditions.Add(conditions);
        }

        private void BuildReroutings()
        {
            foreach (var row in Of("rerouting"))
            {
                // The rerouted node must match sub-model and name exactly; ids and
                // case-insensitive names are not accepted here, unlike Find.
                row.Expect(9);
                FindNode(row, row[1], row[2]);
                var destinationSubModel = row.Optional(3);
                var destinationNode = row.Optional(4);
                // The destination is checked only when both parts are given; a row with only one
                // part keeps it as written without checking.
                if (destinationSubModel != null && destinationNode != null)
                {
                    FindNode(row, destinationSubModel, destinationNode);
                }

                // The names are stored as written in the row, not as resolved elements.
                var rerouting = new Rerouting
                {
                    ReroutedSubModel = row[1],
                    ReroutedNode = row[2],
                    DestinationSubModel = destinationSubModel,
                    DestinationNode = destinationNode,
                    Mode = (int)row.Number(5),
                    Value = (decimal)row.Number(6),
                    StartDate = row.Time(7),
                    EndDate = row.Time(8),
                };
                // An end equal to the start is accepted.
                if (rerouting.EndDate < rerouting.StartDate)
                {
                    throw row.Error("the rerouting ends before it starts");
                }

                // Each rerouting is saved as soon as its row checks out, so a failing later row
                // leaves earlier ones saved in the host.
                host.ReroutingManager.Save(rerouting);
                result.reroutings.Add(rerouting);
            }
        }

        private void FindNode(Row row, string subModel, string name)
        {
            if (!Structure.Nodes.Any(n => n.GetSubModel() == subModel && n.GetName() == name))
            {
                throw row.Error($"no node '{name}' in sub-model '{subModel}' of model '{model.Name}'");
            }
        }

        /// <summary>By id, by Hydra name when unique, or by sub-model/name.</summary>
        private T Find<T>(IEnumerable<T> elements, Row row, int index, string kind)
            where T : NetworkElement
        {
            var text = row[index];
            // Materialized once because the candidates are searched twice, by id and then by name.
            var candidates = elements.ToList();
            // An exact id match wins before any name matching.
            var byId = candidates.FirstOrDefault(e => e.Id == text);
            if (byId != null)
            {
                return byId;
            }

            var slash = text.IndexOf('/');
            // Only a slash after the first character splits the text: "SUB/N1" gives sub-model SUB
            // and name N1, while "/N1" is looked up whole as a name.
            var subModel = slash > 0 ? text[..slash] : null;
            var name = slash > 0 ? text[(slash + 1)..] : text;
            // Names and sub-models are compared ignoring case here.
            var byName = candidates.Where(e => string.Equals(e.GetName(), name, StringComparison.OrdinalIgnoreCase)
                                               && (subModel == null || string.Equals(e.GetSubModel(), subModel, StringComparison.OrdinalIgnoreCase))).ToList();
            // A bare name shared by nodes of two sub-models is ambiguous, and the error lists
            // their ids so the row can name one.
            return byName.Count switch
            {
                1 => byName[0],
                0 => throw row.Error($"no {kind} '{text}' in model '{model.Name}'"),
                _ => throw row.Error($"the {kind} name '{text}' is ambiguous: give sub-model/name or one of the ids {string.Join(", ", byName.Select(e => e.Id))}"),
            };
        }

        /// <summary>A scalar series of the rows' samples (time at <paramref name="timeIndex"/>, value after it).</summary>
        private ScalarTimeSeries SampledSeries(string name, EntityBase owner, IEnumerable<Row> samples, int timeIndex, int? valueIndex = null, int? expect = null)
        {
            var series = Series<ScalarTimeSeries>(name, owner);
            foreach (var row in samples)
            {
                // The value defaults to the field after the time, and the field count defaults to
                // one more than that: time index 2 gives value index 3 and four fields.
                row.Expect(expect ?? (valueIndex ?? timeIndex + 1) + 1);
                series.Add(row.Time(timeIndex), row.Number(valueIndex ?? timeIndex + 1));
            }

            return series;
        }

        private T Series<T>(string name, EntityBase owner)
            where T : TimeSeriesBase, new()
        {
            // Every series is parented to its owner and stored as soon as it is created, before
            // any samples are added.
            var series = new T { Name = name, Parent = owner };
            Store(series);
            return series;
        }

        /// <summary>Parents a configuration element to the model and stores it.</summary>
        private T Element<T>(T element)
            where T : HydraulicModelElement
        {
            // Configurations, rules and the rule group are parented to the model, while the run
            // configuration is linked through its Model property instead.
            element.Parent = model;
            Store(element);
            return element;
        }

        private void Store(EntityBase entity)
        {
            // The host's store and the result list are always updated together, so Entities
            // mirrors what this load added to the host.
            host.EntityStore.Add(entity);
            result.entities.Add(entity);
        }
    }
}
