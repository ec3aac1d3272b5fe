/*
 * Turns a run configuration's storage tank level initial conditions into hydraulic boundary inputs
 * at the run start. Each condition group yields one input per tank entry, tagged with the tank
 * name and the group's Id. For each tank, the last level sample at or before the start is used,
 * but only if it is valid, not missing and younger than the input's maximum ageing. Otherwise the
 * input carries no samples.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FendaVia.Em2s;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Influx.Entities;
using FendaVia.Influx.Hydra.Entities;
using FendaVia.Influx.Model.Hydraulic.Execution;

namespace FendaVia.Influx.Hydra.Execution
{
    public class HydraInitialConditionsConverter
    {
        private readonly HydraRunConfiguration hydraRunConfiguration;

        public HydraInitialConditionsConverter(HydraRunConfiguration hydraRunConfiguration)
        {
            this.hydraRunConfiguration = hydraRunConfiguration;
        }

        public IEnumerable<HydraulicModelElementBoundariesInput> BuildInitialConditions(DateTime start)
        {
            var hydraulicModelElementBoundariesInputs = new List<HydraulicModelElementBoundariesInput>();
            // The results of all groups are concatenated into one list, so a configuration with no
            // groups gives an empty result.
            foreach (var levelInitialCondition in this.hydraRunConfiguration.HydraStorageTankLevelInitialConditions)
            {
                hydraulicModelElementBoundariesInputs.AddRange(ConvertConditionToInputs(levelInitialCondition, start));
            }

            return hydraulicModelElementBoundariesInputs;
        }

        private static IEnumerable<HydraulicModelElementBoundariesInput> ConvertConditionToInputs(HydraStorageTankLevelInitialConditions initialConditions, DateTime start)
        {
            foreach (var storageTankLevelsInitialCondition in initialConditions.StorageTankLevelsInitialConditions)
            {
                yield return ConvertConditionToInput(storageTankLevelsInitialCondition, initialConditions.Id, start);
            }
        }

        private static HydraulicModelElementBoundariesInput ConvertConditionToInput(HydraStorageTankLevelInitialCondition storageTankLevelsInitialCondition, Guid id, DateTime start)
        {
            // The query spans one second up to the start, and the LastOrDefault filter then drops
            // any sample stamped after the start.
            var query = new ModelInputDataQuery(start.AddSeconds(-1), start, TimeSpan.FromMinutes(1), false);
            var lastValue = storageTankLevelsInitialCondition.LevelInput.GetScalarDataSamples(query).LastOrDefault(s => s.Time <= start);
            // Example: a start of 12:00:00 with a MaxAgeing of 30 seconds accepts a sample at
            // 11:59:59 but rejects one at exactly 11:59:30, because the comparison is strict.
            var valuesAsArray = lastValue != null && lastValue.IsValidAndNotMissing() &&
                         start.Add(-storageTankLevelsInitialCondition.LevelInput.MaxAgeing) < lastValue.Time
                ? lastValue.AsEnumerable().ToArray()
                : Array.Empty<DataSample<double>>();
            return new HydraulicModelElementBoundariesInput(storageTankLevelsInitialCondition.Name, id, valuesAsArray);
        }
    }
}
