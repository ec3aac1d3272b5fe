/*
 * Drives a Hydra run through three calls. CreateStartInfo derives the run window, save time and
 * run mode from the Hydra run configuration and the time of forecast. Run checks the inputs, takes
 * a new run number for the model, fills a writer context with rain, flow, level and specific
 * boundaries, control rules, dry-weather inflows, storage tank initial conditions and reroutings,
 * has the inputs written and cloned, then starts the executable. ReadResults reads the files of
 * the run's "res" folder in the detected short or long format and converts them. Run numbers are
 * shared by every instance in the process through a static, locked dictionary.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Extensions.Logging;
using FendaVia.Em2s;
using FendaVia.Influx.Hydra.Entities;
using FendaVia.Influx.Hydra.Project;
using FendaVia.Influx.Model.Hydraulic;
using FendaVia.Influx.Model.Hydraulic.Execution;

namespace FendaVia.Influx.Hydra.Execution
{
    /// <summary>
    /// Runs a Hydra model: writes the inputs into the run directory, runs the executable and
    /// reads the result files back.
    /// </summary>
    public class HydraModelRunService : IHydraModelRunService
    {
        /// <summary>
        /// Subfolder of the run directory that ReadResults looks in for the result files.
        /// </summary>
        private const string ResultDirectoryName = "res";

        /// <summary>
        /// Run numbers handed out in this process, per model directory, so two runs started before
        /// either folder exists still get distinct numbers.
        /// </summary>
        private static readonly Dictionary<string, int> IssuedRunNumbers = new(StringComparer.OrdinalIgnoreCase);

        private readonly IHydraInputWriterService inputWriterService;
        private readonly IHydraInputsCloner inputsCloner;
        private readonly IHydraExecutable executable;
        private readonly IHydraResultReaderService resultReaderService;
        private readonly IHydraResultConverterService resultConverterService;
        private readonly IHydraBoundariesConditionsBuilder boundariesConditionsBuilder;
        private readonly IHydraDryWeatherInflowConverter dryWeatherInflowConverter;
        private readonly IHydraReroutingBuilder reroutingBuilder;
        private readonly ILogger<HydraModelRunService> logger;

        public HydraModelRunService(
            IHydraInputWriterService inputWriterService,
            IHydraInputsCloner inputsCloner,
            IHydraExecutable executable,
            IHydraResultReaderService resultReaderService,
            IHydraResultConverterService resultConverterService,
            IHydraBoundariesConditionsBuilder boundariesConditionsBuilder,
            IHydraDryWeatherInflowConverter dryWeatherInflowConverter,
            IHydraReroutingBuilder reroutingBuilder,
            ILogger<HydraModelRunService> logger)
        {
            this.inputWriterService = inputWriterService;
            this.inputsCloner = inputsCloner;
            this.executable = executable;
            this.resultReaderService = resultReaderService;
            this.resultConverterService = resultConverterService;
            this.boundariesConditionsBuilder = boundariesConditionsBuilder;
            this.dryWeatherInflowConverter = dryWeatherInflowConverter;
            this.reroutingBuilder = reroutingBuilder;
            this.logger = logger;
        }

        /// <inheritdoc />
        public HydraulicModelRunStartInfo CreateStartInfo(RunConfiguration runConfiguration,
            DateTime timeOfForecast,
            HydraulicModelRunUserParameters userParameters)
        {
            // Throws ArgumentException for a null or non-Hydra configuration, before the UTC check
            // on the time of forecast.
            var hydraRunConfiguration = AsHydraRunConfiguration(runConfiguration);
            ValidationHelper.IsUtcDateTime(timeOfForecast);

            // The run must start before the time of forecast (control rule and boundary writers
            // check it).
            if (hydraRunConfiguration.Hindcast <= TimeSpan.Zero)
                throw new InvalidOperationException("The hindcast of a Hydra run must be greater than zero.");

            // With the forecast at 12:00, a 6 h hindcast, a 24 h forecast and a 2 h save offset:
            // start 06:00, end 12:00 the next day, SaveTime -4 h, i.e. 4 h before the time of
            // forecast and 2 h after the start.
            return new HydraModelRunStartInfo
            {
                TimeOfForecast = timeOfForecast,
                StartTime = timeOfForecast - hydraRunConfiguration.Hindcast,
                EndTime = timeOfForecast + hydraRunConfiguration.Forecast,
                Hindcast = hydraRunConfiguration.Hindcast,
                Forecast = hydraRunConfiguration.Forecast,
                InputTimeStep = hydraRunConfiguration.InputTimeStep,
                RunMode = GetRunMode(hydraRunConfiguration, timeOfForecast, userParameters),
                // The state is saved HotstartSaveOffset after the run start, inside the hindcast
                // (validated by the run configuration): where the next scheduled run starts.
                SaveTime = hydraRunConfiguration.HotstartSaveOffset - hydraRunConfiguration.Hindcast,
            };
        }

        /// <inheritdoc />
        public HydraulicModelExecution<HydraulicModel> Run(HydraulicModelRunStartInfo startInfo,
            HydraulicModelRunInputs inputs,
            TaskProgress taskProgress,
            CancellationToken cancellationToken = default)
        {
            ValidationHelper.IsNotNull(inputs);
            ValidationHelper.IsNotNull(taskProgress);

            // The start info must be a HydraModelRunStartInfo, the type CreateStartInfo returns.
            if (startInfo is not HydraModelRunStartInfo hydraStartInfo)
                throw new ArgumentException("Expected a Hydra run start info.", nameof(startInfo));

            var runConfiguration = AsHydraRunConfiguration(inputs.RunConfiguration);

            if (runConfiguration.Model is not HydraModel model)
                throw new InvalidOperationException("Cannot found a valid model in the run configuration.");

            // No previous execution means a run without hotstart; a Hydra execution becomes the
            // hotstart source; any other execution type is rejected.
            var hotstart = inputs.PreviousExecution switch
            {
                null => null,
                HydraModelExecution hydraExecution => hydraExecution,
                _ => throw new ArgumentException("The previous execution is not a Hydra execution.", nameof(inputs)),
            };

            // Checked before the run number is taken, so a cancelled call consumes no number.
            cancellationToken.ThrowIfCancellationRequested();

            // From here on the run number stays consumed even if writing, cloning or execution
            // fails or is cancelled.
            var execution = new HydraModelExecution
            {
                Model = model,
                RunNumber = NextRunNumber(HydraEnvironment.GetModelDirectory(model.Name)),
                ForecastTime = hydraStartInfo.TimeOfForecast,
                Hindcast = hydraStartInfo.Hindcast,
                Forecast = hydraStartInfo.Forecast,
                RunMode = hydraStartInfo.RunMode,
            };

            logger.LogInformation($"Hydra run {execution.RunNumber} of model '{model.Name}' for {hydraStartInfo.TimeOfForecast:u} in '{execution.RunDirectory}'{(hotstart != null ? $", hotstart from run {hotstart.RunNumber}" : string.Empty)}.");

            var context = BuildInputWriterContext(model, hydraStartInfo, runConfiguration, execution, hotstart, inputs, cancellationToken);

            // Inputs are written before they are cloned, and both before the second cancellation
            // check, so a cancellation there comes after the inputs were written.
            inputWriterService.Write(context);
            inputsCloner.CloneInputs(execution.RunDirectory);

            cancellationToken.ThrowIfCancellationRequested();

            // The executable returns its log text, which goes to the debug log only.
            var log = executable.Execute(new HydraExecutableContext(runConfiguration, execution.RunDirectory, taskProgress, cancellationToken));
            logger.LogDebug(log);

            return execution;
        }

        /// <inheritdoc />
        public IList<HydraulicModelElementResults> ReadResults(RunConfiguration runConfiguration,
            HydraulicModelExecution<HydraulicModel> execution,
            HydraulicReadResultQuery query)
        {
            var hydraRunConfiguration = AsHydraRunConfiguration(runConfiguration);
            ValidationHelper.IsNotNull(query);

            if (execution is not HydraModelExecution hydraExecution)
                throw new ArgumentException("Expected a Hydra execution.", nameof(execution));

            // The format check opens a result file of this folder before the reader is called.
            var resultDirectory = Path.Combine(hydraExecution.RunDirectory, ResultDirectoryName);
            var rawResults = resultReaderService.Read(resultDirectory, query, UsesShortFormat(resultDirectory));

            // Results are resampled over the query's window at the configuration's report step.
            return resultConverterService.ConvertRunResult(query, rawResults,
                new HydraRunResamplingOption(query.StartTime, query.EndTime, hydraRunConfiguration.ReportStep));
        }

        private HydraInputWriterContext BuildInputWriterContext(HydraModel model,
            HydraModelRunStartInfo startInfo,
            HydraRunConfiguration runConfiguration,
            HydraModelExecution execution,
            HydraModelExecution hotstart,
            HydraulicModelRunInputs inputs,
            CancellationToken cancellationToken)
        {
            var context = new HydraInputWriterContext(model, startInfo, runConfiguration, execution, hotstart, cancellationToken);

            context.RainBoundaries = BuildRainBoundaries(runConfiguration, startInfo, inputs);

            // Control rules go into the context's own collection, while the flow and level
            // boundaries below become new lists, so the MagesV1 branch can append to the level
            // list.
            foreach (var controlRule in inputs.ControlRules)
            {
                context.ControlRules.Add(controlRule);
            }

            context.FlowBoundaries = inputs.FlowBoundaries.ToList();
            context.LevelBoundaries = inputs.LevelBoundaries.ToList();

            // MagesV1 models take their variable boundaries as level boundaries and get no
            // specific boundaries; other models get specific boundaries from the injected builder.
            if (model.MagesV1Model)
            {
                // MagesV1 has no VariablesProcedes.dat: the variable boundaries go with the level
                // boundaries (they are tagged as level conditions).
                var variableBoundaries = new HydraBoundariesConditionsBuilderMagesV1(runConfiguration)
                    .BuildLevelVariableBoundariesConditions(startInfo.StartTime, startInfo.EndTime, startInfo.TimeOfForecast, startInfo.InputTimeStep);
                foreach (var boundary in variableBoundaries)
                {
                    context.LevelBoundaries.Add(boundary);
                }
            }
            else
            {
                context.SpecificBoundaries = boundariesConditionsBuilder.BuildSpecificBoundariesConditions(startInfo, runConfiguration).ToList();
            }

            // Without a dry-weather inflow configuration the converter gets an empty element list.
            var dryWeatherInflowElements = runConfiguration.DryWeatherInflowConfiguration?.Elements
                                           ?? Enumerable.Empty<DryWeatherInflowElementConfiguration>();
            context.DryWeatherInflows = dryWeatherInflowConverter.Convert(startInfo.StartTime, dryWeatherInflowElements);

            context.StorageTankInitialConditions = new HydraInitialConditionsConverter(runConfiguration)
                .BuildInitialConditions(startInfo.StartTime).ToList();

            // Reroutings are built for the time of forecast, while dry-weather inflows and initial
            // conditions use the run start time.
            context.Reroutings = reroutingBuilder.BuildReroutingInputs(model, startInfo.TimeOfForecast).ToList();

            return context;
        }

        /// <summary>
        /// The Hydra rain configuration (spatial rain) and the standard rain inputs exclude each
        /// other, as the run configuration validates.
        /// </summary>
        private static IList<HydraulicModelRainBoundariesInput> BuildRainBoundaries(HydraRunConfiguration runConfiguration,
            HydraModelRunStartInfo startInfo,
            HydraulicModelRunInputs inputs)
        {
            // Only the first Hydra rain configuration is used; without one the standard rain
            // inputs pass through as a new list.
            var hydraRainConfiguration = runConfiguration.HydraRainBoundaryConfigurations.FirstOrDefault();
            if (hydraRainConfiguration == null)
            {
                return inputs.RainBoundaries.ToList();
            }

            // Both kinds of rain input together are rejected.
            if (inputs.RainBoundaries.Count > 0)
                throw new InvalidOperationException(HydraResources.OnlyStandardOrSpecificRainBoundariesConditions);

            return new List<HydraulicModelRainBoundariesInput>
            {
                HydraRainBoundariesConditionConverter.BuildSpatialRainBoundaryCondition(hydraRainConfiguration, startInfo)
            };
        }

        /// <summary>
        /// The user's choice when given, otherwise the run configuration's "use complex mode"
        /// series at the time of forecast.
        /// </summary>
        private static HydraRunMode GetRunMode(HydraRunConfiguration runConfiguration, DateTime timeOfForecast, HydraulicModelRunUserParameters userParameters)
        {
            if (userParameters is HydraModelRunUserParameters hydraUserParameters)
            {
                return hydraUserParameters.RunMode;
            }

            // No series, or no valid sample at the time of forecast, gives Network mode; any
            // non-zero value, e.g. 1 or -1, gives Complex.
            var useComplexMode = runConfiguration.UseComplexModeTimeSeries?.GetValidDataSample(timeOfForecast);
            return useComplexMode != null && useComplexMode.Value != 0 ? HydraRunMode.Complex : HydraRunMode.Network;
        }

        private static HydraRunConfiguration AsHydraRunConfiguration(RunConfiguration runConfiguration)
        {
            ValidationHelper.IsNotNull(runConfiguration);

            // Shared by CreateStartInfo, Run and ReadResults; throws ArgumentException for a
            // non-Hydra configuration.
            return runConfiguration as HydraRunConfiguration
                   ?? throw new ArgumentException("Expected a Hydra run configuration.", nameof(runConfiguration));
        }

        /// <summary>
        /// Next free run number of a model directory: one more than the highest numeric folder in it
        /// or than the last number handed out for it.
        /// </summary>
        private static string NextRunNumber(string modelDirectory)
        {
            // The lock on the static dictionary makes the folder scan and the update one step for
            // every caller in the process.
            lock (IssuedRunNumbers)
            {
                // Folder names are parsed with NumberStyles.None, so only plain digits count:
                // folders "1", "2", "10" and "old" give 10; "-3" or "run1" count as 0.
                var highest = Directory.Exists(modelDirectory)
                    ? Directory.GetDirectories(modelDirectory)
                               .Select(d => int.TryParse(Path.GetFileName(d), NumberStyles.None, CultureInfo.InvariantCulture, out var number) ? number : 0)
                               .DefaultIfEmpty(0)
                               .Max()
                    : 0;

                // The dictionary covers numbers handed out whose folder does not exist yet: with
                // folders up to 10 and 11 already issued, the next number is 12 instead of 11
                // again.
                if (IssuedRunNumbers.TryGetValue(modelDirectory, out var issued) && issued > highest)
                {
                    highest = issued;
                }

                // The stored value is the number returned, so the next call compares against it.
                IssuedRunNumbers[modelDirectory] = highest + 1;
                return (highest + 1).ToString(CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Tells the result format from the first result file: every part of a long-format file
        /// (header, id entry, step header, element values) is twice its short-format size, so a
        /// short file holds 16 * (1 + elements) * (1 + steps) bytes and a long one twice that.
        /// </summary>
        private static bool UsesShortFormat(string resultDirectory)
        {
            // A missing folder or no result file falls back to the short format.
            if (!Directory.Exists(resultDirectory))
                return true;

            // The first .w13, .w14 or .w15 file in case-insensitive name order decides the format
            // for all of them.
            var resultFile = Directory.GetFiles(resultDirectory)
                                      .Where(f => Path.GetExtension(f).ToLowerInvariant() is ".w13" or ".w14" or ".w15")
                                      .OrderBy(f => f, StringComparer.OrdinalIgnoreCase)
                                      .FirstOrDefault();
            if (resultFile == null)
                return true;

            using var reader = new BinaryReader(File.OpenRead(resultFile));
            // Fewer than 12 bytes cannot hold the three header integers read below, so the short
            // format is assumed.
            if (reader.BaseStream.Length < 12)
                return true;

            // The header holds the step count, then two element counts that are summed; the long
            // arithmetic keeps the product from overflowing int.
            long steps = reader.ReadInt32();
            long elements = (long)reader.ReadInt32() + reader.ReadInt32();
            var longFormatLength = 32 * (1 + elements) * (1 + steps);

            // With 10 steps and 3 + 2 elements, a long file holds 32 * 6 * 11 = 2112 bytes and a
            // short one 1056; any length below 2112 is read as short.
            return reader.BaseStream.Length < longFormatLength;
        }
    }
}
