/*
 * Reads a forcing rule's input samples for a time window, so a control rule knows its values from
 * start to end, including the value already in force at start.
 */
using FendaVia.Influx.Entities;
using FendaVia.Influx.Hydra.Entities;
using FendaVia.Influx.Model.Hydraulic;
using FendaVia.Em2s.TimeSeries;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FendaVia.Influx.Hydra.Project
{

    public class HydraModelControlRuleConverter : IModelControlRuleConverter
    {
        public IList<DataSample<double>> GetDataSamples(DateTime start, DateTime end, ModelControlRuleBase controlRule, ModelForcingRuleBase forcingRuleInput)
        {
            var inputSamples = forcingRuleInput.Input.GetDataSamples(new ModelInputDataQuery(start, end))
                .Where(s => s.IsNotMissing() && s.Time <= end)
                .ToArray();

            var samples = inputSamples.Where(s => s.Time >= start).ToList();

            // The last sample before start, in the order returned, carries the value in force at
            // start. With a hindcast prolongation limit it is dropped when too old. Example: start
            // 06:00, a sample at 02:00 and a 3 h limit give 05:00 < 06:00, so it is dropped.
            var previousSample = inputSamples.LastOrDefault(s => s.Time < start);
            if (previousSample != null)
            {
                if (controlRule is IDataProlongationLimit dataProlongationLimit && dataProlongationLimit.ProlongationLimit != null)
                {
                    if (previousSample.Time + dataProlongationLimit.ProlongationLimit.Hindcast < start)
                    {
                        previousSample = null;
                    }
                }
            }

            if (previousSample != null)
            {
                samples.Add(previousSample);
            }
            // Sorting puts that earlier sample ahead of the in-window ones.
            return samples
                .OrderBy(s => s.Time)
                .ToArray();
        }
    }

}
