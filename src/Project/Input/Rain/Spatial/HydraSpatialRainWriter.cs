using System;
using System.Diagnostics;
using System.IO;
using FendaVia.Em2s;
using FendaVia.Influx.TimeSeries;

namespace FendaVia.Influx.Hydra.Project.Input.Rain.Spatial
{
    /// <summary>
    /// Hydra rain data spatial writer.
    /// </summary>
    public class HydraSpatialRainWriter : IHydraSpatialRainWriter
	{
		private readonly TraceSource trace = Consts.CreateTraceSource();

		#region IHydraSpatialRainWriter Members

		/// <inheritdoc />
		public void WriteRainConfig(TextWriter output, String scenarioName, String rainMatrixFilename)
		{
			ValidationHelper.IsNotNull(output);
			ValidationHelper.IsNotNullOrWhiteSpace(scenarioName);
			ValidationHelper.IsNotNullOrWhiteSpace(rainMatrixFilename);

			// <PRAD2> <nom du scénario>
			output.WriteLine("PRAD2 '" + scenarioName + "'");
			// <chemin vers le fichier de config crb>
			output.WriteLine(@"..\config\CRB2006.crb");
			// <chemin vers le fichier rain.
			output.WriteLine(@".\" + rainMatrixFilename);
		}

		/// <inheritdoc />
		public void WriteRainData(TextWriter output, HydraSpatialRainWriterContext hydraSpatialRainWriterContext)
		{
			ValidationHelper.IsNotNull(output);

			try
			{
				foreach (var timeValue in hydraSpatialRainWriterContext.Values)
				{
					WriteRainMatrixStepTime(
						output,
						timeValue,
						hydraSpatialRainWriterContext.RainDataScale,
						hydraSpatialRainWriterContext.MagesV1Model);
				}
			}
			catch (Exception e)
			{
				trace.TraceException(e, "An error occured during Hydra rain data file generation");
				throw;
			}
		}

		/// <summary>
		/// Writes rain matrix step time.
		/// </summary>
		/// <param name="output">The output.</param>
		/// <param name="timeValue">The time rain information.</param>
		/// <param name="dataScale">Scale factor of data values.</param>
		/// <param name="magesV1Model">if set to <c>true</c> [mages v1 model].</param>
		private static void WriteRainMatrixStepTime(
			TextWriter output,
			TimeValue<FendaVia.Em2s.TimeSeries.SpatialField> timeValue,
			double dataScale,
			bool magesV1Model)
		{
			// The culture is used for the timestamp and the values.
			var culture = Consts.HydraCulture;

			// Time format
			var timeFormat = magesV1Model ? Consts.HydraDateTimeFormat : Consts.DateTimeFormat;

			// Step time
			output.WriteLine("'" + timeValue.Time.ToString(timeFormat, culture) + "'");

			// An empty step still writes its timestamp line, so the simulator sees every step.
			if (timeValue.IsEmpty)
				return;

			var spatialField = timeValue.Value;

			// Loop on matrix
			for (var xIndex = 0; xIndex < spatialField.XLength; xIndex++)
				for (var yIndex = spatialField.YLength - 1; yIndex >= 0; yIndex--)
				{
					if (spatialField[xIndex, yIndex] == null)
						continue;

					var valueToWrite = spatialField[xIndex, yIndex].Value * dataScale;

					// Zero and negative values are omitted, so only cells with rain are listed.
					if (valueToWrite <= 0)
						continue;

					// In the Hydra coordinate system, the Y origin is at the top left
					// so we reverse Y rank to compute this origin to the bottom left
					output.WriteLine($"{spatialField.YLength - yIndex} {xIndex + 1} {valueToWrite.ToString("F1", culture)}");
				}
		}
		#endregion
	}
}
