/*
 * Holds the inputs for one control rule conversion: the model structure, the run start, end and
 * forecast times, and a rule list that starts empty and is filled by callers. The constructor
 * requires a model structure and UTC times, and compares the forecast time against the start and
 * end times. The public setters do not repeat these checks.
 */
using FendaVia.Em2s.Core.Common.Entities;
using FendaVia.Influx.Hydra.Execution;
using FendaVia.Influx.Model.Hydraulic;
using System.Collections.Generic;

namespace FendaVia.Influx.Hydra.Project;

public class HydraControlRulesConversionContext
{
    public HydraControlRulesConversionContext(HydraModelRunStartInfo runStartInfo, RunConfiguration runConfiguration)
    {
        ValidationHelper.IsNotNull(runConfiguration.Model.ModelStructure);
        ValidationHelper.IsUtcDateTime(runStartInfo.StartTime);
        ValidationHelper.IsUtcDateTime(runStartInfo.EndTime);
        ValidationHelper.IsUtcDateTime(runStartInfo.TimeOfForecast);
        ValidationHelper.IsGreaterThan(runStartInfo.TimeOfForecast, runStartInfo.StartTime);
        ValidationHelper.IsGreaterOrEqualThan(runStartInfo.EndTime, runStartInfo.TimeOfForecast);
        ModelStructure = runConfiguration.Model.ModelStructure;
        StartTime = runStartInfo.StartTime;
        EndTime = runStartInfo.EndTime;
        TimeOfForecast = runStartInfo.TimeOfForecast;
        ControlRules = new List<ControlRuleBase>();
    }

    public HydraulicModelStructure ModelStructure { get; set; }
    public IList<ControlRuleBase> ControlRules { get; set; }
    public DateTime StartTime { get; set; }
    public DateTime EndTime { get; set; }
    public DateTime TimeOfForecast { get; set; }
}
