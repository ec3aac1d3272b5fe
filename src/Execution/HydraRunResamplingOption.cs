/*
 * Immutable resampling window and report step for Hydra results, set once in the constructor and
 * exposed only through getters.
 */
using System;

namespace FendaVia.Influx.Hydra.Execution
{
    public class HydraRunResamplingOption
    {
        public HydraRunResamplingOption(DateTime startTime, DateTime endTime, TimeSpan reportStep)
        {
            StartTime = startTime;
            EndTime = endTime;
            ReportStep = reportStep;
        }

        public DateTime StartTime { get; }
        public DateTime EndTime { get; }
        public TimeSpan ReportStep { get; }
    }
}
