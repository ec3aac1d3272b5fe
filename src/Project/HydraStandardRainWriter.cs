/*
 * Serialises standard rain contexts as text. Each catchment becomes a block: its name in single
 * quotes, one "time;value" line per time step, then an empty line.
 */
using FendaVia.Em2s;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using FendaVia.Influx.TimeSeries;

namespace FendaVia.Influx.Hydra.Project
{
    public class HydraStandardRainWriter : IHydraStandardRainWriter
    {
        private readonly TraceSource trace = Consts.CreateTraceSource();

        public void Write(TextWriter output, IList<HydraStandardRainWriterContext> rainWriterContexts)
        {
            ValidationHelper.IsNotNull(output, nameof(output));
            ValidationHelper.IsNotNull(rainWriterContexts, nameof(rainWriterContexts));
            // Any failure is traced and rethrown with a bare throw, so the caller still sees the
            // original exception and stack.
            try
            {
                foreach (var context in rainWriterContexts)
                {
                    output.WriteLine("'" + context.CatchmentName + "'");
                    WriteCatchmentStepTimeValues(output, context.Values);
                    output.WriteLine(string.Empty);
                }
            }
            catch (Exception e)
            {
                trace.TraceException(e, "An error occured during Hydra rain data file generation");
                throw;
            }
        }

        /// <summary>
        /// Writes one line per time value, with the time formatted by the Hydra date format and the
        /// value with three decimals.
        /// </summary>
        private static void WriteCatchmentStepTimeValues(TextWriter output, IList<TimeValue<double>> values)
        {
            foreach (var timeValue in values)
            {
                // An empty step is written as 0.000 rather than skipped, so every step in the
                // window still has a line.
                if (timeValue.IsEmpty)
                {
                    output.WriteLine(timeValue.Time.ToString(Consts.DateTimeFormat, Consts.HydraCulture) + ";" + 0.ToString("F3", Consts.HydraCulture));
                }
                else
                {
                    output.WriteLine(timeValue.Time.ToString(Consts.DateTimeFormat, Consts.HydraCulture) + ";" + timeValue.Value.ToString("F3", Consts.HydraCulture));
                }
            }
        }
    }
}
