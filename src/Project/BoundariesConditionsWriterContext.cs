using FendaVia.Em2s;
using FendaVia.Influx.Hydra.Entities;
using FendaVia.Influx.Hydra.Execution;
using FendaVia.Influx.Model.Hydraulic;
using FendaVia.Influx.Model.Hydraulic.Execution;
using System.Collections.Generic;
using System;

namespace FendaVia.Influx.Hydra.Project
{
    /// <summary>
    /// Represents contextual data needed for a specific inputwriter
    /// </summary>
    public class BoundariesConditionsWriterContext
    {
        /// <summary>
        /// Constructor 
        /// </summary>
        /// <param name="runStartInfo"><see cref="HydraModelRunStartInfo"/></param>
        /// <param name="model"><see cref="HydraModel"/></param>
        public BoundariesConditionsWriterContext(HydraModelRunStartInfo runStartInfo, HydraModel model) :
            this(runStartInfo.TimeOfForecast, runStartInfo.StartTime, runStartInfo.EndTime, model.ModelStructure)
        {
            ValidationHelper.IsNotNull(runStartInfo);
        }

        /// <summary>
        /// Basic constructor
        /// </summary>
        /// <param name="timeOfForecast">Time of forecast</param>
        /// <param name="startTime">Hydraulic execution start date utc</param>
        /// <param name="endTime">Hydraulic execution end date utc</param>
        /// <param name="modelStructure"><see cref="HydraulicModelStructure"/></param>
        public BoundariesConditionsWriterContext(DateTime timeOfForecast, DateTime startTime, DateTime endTime,
            HydraulicModelStructure modelStructure)
        {
            ValidationHelper.IsNotNull(modelStructure);
            // All three instants must be UTC so that comparing and ordering them is meaningful.
            ValidationHelper.IsUtcDateTime(timeOfForecast);
            ValidationHelper.IsUtcDateTime(startTime);
            ValidationHelper.IsUtcDateTime(endTime);
            // An end equal to the start passes, so a zero-length window is accepted; only an end
            // earlier than the start is rejected.
            ValidationHelper.IsGreaterOrEqualThan(endTime, startTime);

            StartTime = startTime;
            EndTime = endTime;
            TimeOfForecast = timeOfForecast;
            // Conditions always starts empty; callers fill it after construction and before
            // handing the context to a writer.
            Conditions = new List<HydraulicModelElementBoundariesInput>();
            // ModelStructure stays settable after construction, so it can be replaced without the
            // null check above being applied again.
            ModelStructure = modelStructure;
        }

        /// <summary>
        /// Execution conditions
        /// </summary>
        public IList<HydraulicModelElementBoundariesInput> Conditions { get; }

        /// <summary>
        /// Time of forecast
        /// </summary>
        public DateTime TimeOfForecast { get; }

        /// <summary>
        /// Hydraulic execution start date utc
        /// </summary>
        public DateTime StartTime { get; }

        /// <summary>
        /// Hydraulic execution end date utc
        /// </summary>
        public DateTime EndTime { get; }

        /// <summary>
        /// Hydraulic model structure <see cref="HydraulicModelStructure"/>
        /// </summary>
        public HydraulicModelStructure ModelStructure { get; set; }
    }
}
