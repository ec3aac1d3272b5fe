// Stand-in for the host platform (not the real host): the host's side of a hydraulic model run
// (the generic inputs it builds for every model type, the run through the model type's run
// service, the result query) and the executions it keeps for the next run (hotstart).
using System.Globalization;
using System.Xml.Linq;
using FendaVia.Em2s;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Influx.Entities;
using FendaVia.Influx.Execution;

namespace FendaVia.Influx.Model.Hydraulic.Execution
{
    /// <summary>
    /// Keeps the executions of the models the host ran. An execution is kept as XML: the base
    /// information, and in an "ExtraInformation" element what its model type writes there
    /// (<see cref="HydraulicModelExecution{TModel}.SerializeExtraInformation"/>); it is read back
    /// into a new instance of its type (<see cref="HydraulicModelExecution{TModel}.DeserializeExtraInformation"/>).
    /// </summary>
    public class HydraulicModelExecutionStore
    {
        private const string ExtraInformationName = "ExtraInformation";

        private readonly IExecutionEntityStore entityStore;
        private readonly List<XElement> records = new();

        public HydraulicModelExecutionStore(IExecutionEntityStore entityStore)
        {
            this.entityStore = entityStore ?? throw new ArgumentNullException(nameof(entityStore));
        }

        /// <summary>Keeps an execution; returns the record written.</summary>
        public XElement Save(HydraulicModelExecution<HydraulicModel> execution)
        {
            ArgumentNullException.ThrowIfNull(execution);
            if (execution.Model == null)
                throw new ArgumentException("The execution has no model.", nameof(execution));

            var extra = new XElement(ExtraInformationName);
            execution.SerializeExtraInformation(extra);
            var record = new XElement("Execution",
                new XAttribute("Type", execution.GetType().AssemblyQualifiedName!),
                new XAttribute("ModelId", execution.Model.Id),
                new XAttribute("RunNumber", execution.RunNumber ?? string.Empty),
                new XAttribute("ForecastTime", execution.ForecastTime.ToString("O", CultureInfo.InvariantCulture)),
                new XAttribute("Hindcast", execution.Hindcast.ToString("c", CultureInfo.InvariantCulture)),
                new XAttribute("Forecast", execution.Forecast.ToString("c", CultureInfo.InvariantCulture)),
                extra);

            lock (records)
                records.Add(record);
            return record;
        }

        /// <summary>The records of a model's executions, oldest first.</summary>
        public IReadOnlyList<XElement> GetRecords(HydraulicModel model)
        {
            ArgumentNullException.ThrowIfNull(model);
            lock (records)
                return records.Where(r => (Guid)r.Attribute("ModelId") == model.Id).ToList();
        }

        /// <summary>
        /// The latest kept execution of <paramref name="model"/> whose time of forecast is before
        /// <paramref name="timeOfForecast"/>, read back from its record; null when there is none.
        /// </summary>
        public HydraulicModelExecution<HydraulicModel> GetPrevious(HydraulicModel model, DateTime timeOfForecast)
        {
            var record = GetRecords(model)
                .Where(r => ReadTime(r) < timeOfForecast)
                .OrderBy(ReadTime)
                .LastOrDefault();
            return record == null ? null : Read(record);
        }

        /// <summary>Makes the execution a record was written from.</summary>
        public HydraulicModelExecution<HydraulicModel> Read(XElement record)
        {
            ArgumentNullException.ThrowIfNull(record);
            var type = Type.GetType((string)record.Attribute("Type"), throwOnError: true)!;
            var execution = (HydraulicModelExecution<HydraulicModel>)Activator.CreateInstance(type)!;
            execution.Model = entityStore.GetEntity((Guid)record.Attribute("ModelId")) as HydraulicModel
                              ?? throw new InvalidOperationException($"The entity {(string)record.Attribute("ModelId")} is not a hydraulic model.");
            execution.RunNumber = (string)record.Attribute("RunNumber");
            execution.ForecastTime = ReadTime(record);
            execution.Hindcast = TimeSpan.ParseExact((string)record.Attribute("Hindcast"), "c", CultureInfo.InvariantCulture);
            execution.Forecast = TimeSpan.ParseExact((string)record.Attribute("Forecast"), "c", CultureInfo.InvariantCulture);
            execution.DeserializeExtraInformation(record.Element(ExtraInformationName) ?? new XElement(ExtraInformationName));
            return execution;
        }

        private static DateTime ReadTime(XElement record) =>
            DateTime.Parse((string)record.Attribute("ForecastTime"), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
    }

    /// <summary>What a run gave: its start info, the inputs the host built, and the execution.</summary>
    public class HydraulicModelRun
    {
        public HydraulicModelRun(HydraulicModelRunStartInfo startInfo, HydraulicModelRunInputs inputs, IReadOnlyList<ControlRuleBase> controlRulePeriods,
            HydraulicModelExecution<HydraulicModel> execution, TaskProgress progress)
        {
            StartInfo = startInfo;
            Inputs = inputs;
            ControlRulePeriods = controlRulePeriods;
            Execution = execution;
            Progress = progress;
        }

        public HydraulicModelRunStartInfo StartInfo { get; }

        public HydraulicModelRunInputs Inputs { get; }

        /// <summary>Copies of the control-rule periods as the host built them (the run service may change those it is given).</summary>
        public IReadOnlyList<ControlRuleBase> ControlRulePeriods { get; }

        public HydraulicModelExecution<HydraulicModel> Execution { get; }

        public TaskProgress Progress { get; }
    }

    /// <summary>
    /// The host's side of a run: asks the model type's run service for the start info, builds the
    /// generic inputs (flow and level boundaries per node, standard rain per catchment, control-rule
    /// periods through the model type's <see cref="IModelControlRuleConverter"/>), hands the
    /// previous execution of the model when the run configuration starts from it, runs, keeps the
    /// execution and reads results.
    /// </summary>
    public class HydraulicModelRunner
    {
        private readonly IHydraulicModelRunServiceFactory runServices;
        private readonly IModelControlRuleConverter controlRuleConverter;

        public HydraulicModelRunner(IHydraulicModelRunServiceFactory runServices, IModelControlRuleConverter controlRuleConverter, HydraulicModelExecutionStore executions)
        {
            this.runServices = runServices ?? throw new ArgumentNullException(nameof(runServices));
            this.controlRuleConverter = controlRuleConverter ?? throw new ArgumentNullException(nameof(controlRuleConverter));
            Executions = executions ?? throw new ArgumentNullException(nameof(executions));
        }

        public HydraulicModelExecutionStore Executions { get; }

        /// <summary>Runs the model of <paramref name="runConfiguration"/> for a time of forecast (UTC).</summary>
        public HydraulicModelRun Run(RunConfiguration runConfiguration, DateTime timeOfForecast,
            HydraulicModelRunUserParameters userParameters = null, CancellationToken cancellationToken = default)
        {
            var model = GetModel(runConfiguration);
            var service = runServices.GetRunService(model.GetType());

            var startInfo = service.CreateStartInfo(runConfiguration, timeOfForecast, userParameters);
            var inputs = BuildInputs(runConfiguration, startInfo);
            if (runConfiguration.Initialization == RunInitialization.Hotstart)
                inputs.PreviousExecution = Executions.GetPrevious(model, timeOfForecast);

            var periods = inputs.ControlRules.Select(p => new ControlRuleBase(p.LinkId, p.Type, p.StartTime, p.EndTime, p.Value, p.ControlRuleId)).ToList();
            var progress = new TaskProgress($"{model.Name} {timeOfForecast:u}");
            var execution = service.Run(startInfo, inputs, progress, cancellationToken);
            Executions.Save(execution);
            return new HydraulicModelRun(startInfo, inputs, periods, execution, progress);
        }

        /// <summary>Reads results of a run; without a query, every result type of every node and link over the run's time frame.</summary>
        public IList<HydraulicModelElementResults> ReadResults(RunConfiguration runConfiguration, HydraulicModelRun run, HydraulicReadResultQuery query = null)
        {
            ArgumentNullException.ThrowIfNull(run);
            var model = GetModel(runConfiguration);
            query ??= new HydraulicReadResultQuery(model, run.StartInfo.TimeOfForecast, run.StartInfo.StartTime, run.StartInfo.EndTime,
                Enum.GetValues<HydraulicModelResultType>().Select(t => new HydraulicReadResultQueryElement(t, model.ModelStructure?.Nodes, model.ModelStructure?.Links)));
            return runServices.GetRunService(model.GetType()).ReadResults(runConfiguration, run.Execution, query);
        }

        /// <summary>
        /// The generic inputs of a run: boundary values read at the start info's input time step
        /// over [StartTime, EndTime] (boundaries whose condition does not hold at the time of
        /// forecast are left out), raw rain samples (the rain input resamples them), control-rule periods.
        /// </summary>
        public HydraulicModelRunInputs BuildInputs(RunConfiguration runConfiguration, HydraulicModelRunStartInfo startInfo)
        {
            ArgumentNullException.ThrowIfNull(startInfo);
            var model = GetModel(runConfiguration);
            var inputs = new HydraulicModelRunInputs(runConfiguration);
            var query = new ModelInputDataQuery(startInfo.StartTime, startInfo.EndTime, startInfo.InputTimeStep);

            foreach (var configuration in runConfiguration.FlowBoundaryConfigurations.SelectNonNull())
            {
                if (configuration.Mapping?.Count > 0)
                    throw new NotSupportedException($"The flow boundary '{configuration.Name}' maps nodes to a table series: the stand-in host runs per-node series only.");

                AddBoundaries(inputs.FlowBoundaries, configuration, configuration.FlowBoundaryConditionalTimeSeries, startInfo.TimeOfForecast, query);
            }

            foreach (var configuration in runConfiguration.LevelBoundaryConfigurations.SelectNonNull())
                AddBoundaries(inputs.LevelBoundaries, configuration, configuration.LevelBoundaryConditionalTimeSeries, startInfo.TimeOfForecast, query);

            var rainQuery = new ModelInputDataQuery(startInfo.StartTime, startInfo.EndTime);
            foreach (var configuration in runConfiguration.RainBoundaryConfigurations.SelectNonNull())
            {
                foreach (var series in configuration.TimeSeriesCollection.SelectNonNull())
                    inputs.RainBoundaries.Add(new HydraulicModelStandardRainBoundariesInput(series.CatchmentId, configuration.Id, series.GetScalarDataSamples(rainQuery)));
            }

            foreach (var period in BuildControlRulePeriods(runConfiguration.ControlRules, startInfo, model.ReduceControlRulesIntervals))
                inputs.ControlRules.Add(period);

            return inputs;
        }

        /// <summary>
        /// The periods of each control rule: its hindcast forcing rule over [StartTime, TimeOfForecast],
        /// its forecast forcing rule over [TimeOfForecast, EndTime]. Each value holds from its sample
        /// to the next sample or the end of its part; a hindcast period keeps the time of its sample
        /// (it may start before the run), a forecast period starts at the time of forecast at the
        /// earliest. With <paramref name="reduceIntervals"/>, following periods of equal value of a
        /// forcing rule are merged.
        /// </summary>
        public IList<ControlRuleBase> BuildControlRulePeriods(IEnumerable<ModelControlRuleBase> controlRules, HydraulicModelRunStartInfo startInfo, bool reduceIntervals)
        {
            ArgumentNullException.ThrowIfNull(controlRules);
            ArgumentNullException.ThrowIfNull(startInfo);
            var periods = new List<ControlRuleBase>();
            foreach (var rule in controlRules.SelectNonNull())
            {
                periods.AddRange(BuildPeriods(rule, rule.HindcastForcingRule, startInfo.StartTime, startInfo.TimeOfForecast, false, reduceIntervals));
                periods.AddRange(BuildPeriods(rule, rule.ForecastForcingRule, startInfo.TimeOfForecast, startInfo.EndTime, true, reduceIntervals));
            }

            return periods;
        }

        private IEnumerable<ControlRuleBase> BuildPeriods(ModelControlRuleBase rule, ModelForcingRuleBase forcingRule, DateTime from, DateTime to, bool startAtFrom, bool reduceIntervals)
        {
            if (forcingRule?.Input == null || string.IsNullOrEmpty(forcingRule.LinkId) || to <= from)
                return Array.Empty<ControlRuleBase>();

            var type = forcingRule switch
            {
                FlowForcingRule => ControlRuleType.Discharge,
                AbsolutePositionForcingRule or OpeningPercentageForcingRule => ControlRuleType.Position,
                _ => throw new NotSupportedException($"The forcing rule {forcingRule.GetType().Name} of '{rule.Name}' has no control-rule type."),
            };

            var samples = controlRuleConverter.GetDataSamples(from, to, rule, forcingRule)
                .Where(s => s.IsValidAndNotMissing())
                .OrderBy(s => s.Time)
                .ToList();

            var periods = new List<ControlRuleBase>();
            for (var i = 0; i < samples.Count; i++)
            {
                var start = startAtFrom && samples[i].Time < from ? from : samples[i].Time;
                var end = i + 1 < samples.Count && samples[i + 1].Time < to ? samples[i + 1].Time : to;
                if (end <= start)
                    continue;

                var last = periods.LastOrDefault();
                if (reduceIntervals && last != null && last.EndTime == start && last.Value == samples[i].Value)
                    last.EndTime = end;
                else
                    periods.Add(new ControlRuleBase(forcingRule.LinkId, type, start, end, samples[i].Value, rule.Id));
            }

            return periods;
        }

        private static void AddBoundaries(IList<HydraulicModelElementBoundariesInput> target, EntityBase configuration,
            BoundaryNodeConditionalTimeSeries boundaries, DateTime timeOfForecast, ModelInputDataQuery query)
        {
            if (boundaries == null || !boundaries.IsApplicable(timeOfForecast))
                return;

            foreach (var series in boundaries.TimeSeriesCollection.SelectNonNull().Where(s => !string.IsNullOrEmpty(s.NodeId)))
                target.Add(new HydraulicModelElementBoundariesInput(series.NodeId, configuration.Id, series.GetScalarDataSamples(query)));
        }

        private static HydraulicModel GetModel(RunConfiguration runConfiguration)
        {
            ArgumentNullException.ThrowIfNull(runConfiguration);
            return runConfiguration.Model ?? throw new InvalidOperationException($"The run configuration '{runConfiguration.Name}' has no model.");
        }
    }
}
