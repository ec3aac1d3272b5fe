/*
 * Builds the spatial rain inputs for a run. It computes a time window around the forecast time,
 * takes the rain fields from the first spatial rain boundary input, and has the file writer write
 * the matrix file. It then writes the configuration file that names the matrix file, and that
 * order is required because the configuration needs the matrix path.
 */
using FendaVia.Em2s;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Influx.Hydra.Execution;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using FendaVia.Influx.Hydra.Entities;

namespace FendaVia.Influx.Hydra.Project
{
    public class HydraSpatialRainInputWriter : IHydraRainInputWriter
    {
        protected System.Diagnostics.TraceSource Trace { get; } = Consts.CreateTraceSource();

        private readonly IHydraSpatialRainFileWriter hydraSpatialRainFileWriter;

        public HydraSpatialRainInputWriter(IHydraSpatialRainFileWriter hydraSpatialRainFileWriter)
        {
            this.hydraSpatialRainFileWriter = hydraSpatialRainFileWriter;
        }

        public void Write(HydraInputWriterContext context)
        {
            ValidationHelper.IsNotNull(context, nameof(context));
            ValidationHelper.IsNotNull(context.ModelExecution, nameof(context.ModelExecution));
            ValidationHelper.IsNotNull(context.RunStartInfo, nameof(context.RunStartInfo));
            // The rain step must be strictly positive, because it drives both the rounding of the
            // forecast time and the sampling of rain values.
            ValidationHelper.IsGreaterThan(
                context.RunConfiguration.RainStep,
                TimeSpan.Zero,
                nameof(context.RunConfiguration.RainStep));

            // The matrix file is written first, because its path is the input to the configuration
            // file.
            var rainDataFile = WriteRainMatrixFile(context, context.RunConfiguration.RainStep);

            hydraSpatialRainFileWriter.WriteConfigFile(context.ModelExecution, rainDataFile);
        }

        private string WriteRainMatrixFile(HydraInputWriterContext context, TimeSpan rainStep)
        {
            // The window is centred on the rounded forecast time. For example, if 10:07 rounds to
            // 10:05, a 2-hour hindcast and a 6-hour forecast give a window from 08:05 to 16:05.
            var forecastTimeRoundedToRainStep = context.ModelExecution.ForecastTime.RoundDate(context.RunConfiguration.RainStep);
            var rainDataStart = forecastTimeRoundedToRainStep - context.ModelExecution.Hindcast;
            var rainDataEnd = forecastTimeRoundedToRainStep + context.ModelExecution.Forecast;

            // Only the first spatial input is used; any further spatial inputs in the list are
            // ignored.
            var hydraSpatialRainBoundariesInput = context.RainBoundaries.OfType<HydraSpatialRainBoundariesInput>().FirstOrDefault();
            if (hydraSpatialRainBoundariesInput == null)
            {
                throw new InvalidOperationException("HydraSpatialRainBoundariesInput is required.");
            }

            // Bundles the fields sampled at rainStep over the window with the input's scale factor
            // and the context's MagesV1 model flag.
            var spatialContext = new HydraSpatialRainWriterContext(
                hydraSpatialRainBoundariesInput.GetRainValues<SpatialField>(rainDataStart, rainDataEnd, rainStep),
                hydraSpatialRainBoundariesInput.RainDataScale,
                context.MagesV1Model);
            
            return hydraSpatialRainFileWriter.WriteRainFile(context.ModelExecution, spatialContext);
        }
    }
}
