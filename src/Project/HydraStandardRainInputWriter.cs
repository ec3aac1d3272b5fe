/*
 * Produces per-catchment standard rain files for a run. It validates the context and computes a
 * rain window around the rounded forecast time. For every standard rain boundary input it looks up
 * the catchment, reads the catchment's sub-model and name extended properties, and samples its
 * rain values. It then groups the resulting contexts by sub-model and writes one file per group
 * through the injected file writer, checking for cancellation before each file.
 */
using FendaVia.Em2s;
using FendaVia.Influx.Hydra.Execution;
using FendaVia.Influx.Model.Hydraulic;
using FendaVia.Influx.Model.Hydraulic.Execution;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using FendaVia.Influx.TimeSeries;

namespace FendaVia.Influx.Hydra.Project
{
    public class HydraStandardRainInputWriter : IHydraRainInputWriter
    {
        protected TraceSource Trace { get; } = Consts.CreateTraceSource();

        private readonly IHydraStandardRainFileWriter hydraStandardRainFileWriter;

        public HydraStandardRainInputWriter(IHydraStandardRainFileWriter hydraStandardRainFileWriter)
        {
            this.hydraStandardRainFileWriter = hydraStandardRainFileWriter;
        }

        public void Write(HydraInputWriterContext context)
        {
            ValidationHelper.IsNotNull(context, "context");
            ValidationHelper.IsNotNull(context.ModelExecution, "context.ModelExecution");
            ValidationHelper.IsNotNull(context.ModelExecution.Model, "context.ModelExecution.Model");
            ValidationHelper.IsNotNull(context.RunStartInfo, "context.RunStartInfo");
            ValidationHelper.IsNotNull(context.RunConfiguration, nameof(context.RunConfiguration));            
            // The rain step must be above zero, since it is used both for rounding and as the
            // sampling interval.
            ValidationHelper.IsGreaterThan(
                context.RunConfiguration.RainStep,
                TimeSpan.Zero,
                nameof(context.RunConfiguration.RainStep));

            // For example, if the forecast time rounds to 12:00 with a 1-hour hindcast and a
            // 3-hour forecast, values span 11:00 to 15:00.
            DateTime forecastTimeRoundedToRainStep = context.ModelExecution.ForecastTime.RoundDate(context.RunConfiguration.RainStep);
            var rainDataStart = forecastTimeRoundedToRainStep - context.ModelExecution.Hindcast;
            var rainDataEnd = forecastTimeRoundedToRainStep + context.ModelExecution.Forecast;


            // GroupBy keeps the order in which sub-models first appear and the input order within
            // each group, so the catchment order in each file follows the rain boundary list.
            var groups = CreateCatchmentContexts(
                    context.RainBoundaries.OfType<HydraulicModelStandardRainBoundariesInput>().ToList(),
                    context.ModelExecution.Model.ModelStructure,
                    rainDataStart,
                    rainDataEnd,
                    context.RunConfiguration.RainStep)
                .GroupBy(x => x.SubModel);

            foreach (var group in groups)
            {
                // Cancellation is checked only between files, so a file already being written is
                // finished first.
                context.CancellationToken.ThrowIfCancellationRequested();

                hydraStandardRainFileWriter.Write(context.ModelExecution, group.Key, group.ToList());
            }
        }

        /// <summary>
        /// Builds one context per rain boundary input, in input order. Non-standard inputs are
        /// excluded by the OfType filter in the caller.
        /// </summary>
        private static List<HydraStandardRainWriterContext> CreateCatchmentContexts(
            IList<HydraulicModelStandardRainBoundariesInput> rainBoundaries,
            HydraulicModelStructure modelStructure, 
            DateTime start, 
            DateTime end, 
            TimeSpan rainStep)
        {
            var result = new List<HydraStandardRainWriterContext>();

            foreach (var input in rainBoundaries)
            {
                // First throws InvalidOperationException if no catchment matches the input's
                // ModelElementId. When several match, the first one is used.
                var catchment = modelStructure.GetCatchments(input.ModelElementId).First();
                var subModel = catchment.GetSubModel();
                // The sub-model key decides which file the catchment goes into, so a missing value
                // stops the whole run.
                if (subModel == null)
                {
                    throw new InvalidOperationException("Sub model extended property is missing for node " + input.ModelElementId);
                }

                var catchmentName = catchment.GetName();
                if (catchmentName == null)
                {
                    throw new InvalidOperationException("Name extended property is missing for node " + input.ModelElementId);
                }

                // Sampled values are materialised here, so the writer iterates a fixed list.
                List<TimeValue<double>> values = input.GetRainValues<double>(start, end, rainStep).ToList();

                result.Add(new HydraStandardRainWriterContext(subModel, catchmentName, values));
            }

            return result;
        }
    }
}
