using System;
using System.Collections.Generic;
using FendaVia.Influx.Model.Hydraulic;

namespace FendaVia.Influx.Hydra.Project
{
    /// <summary>
    /// Build the default hydra control rules inputs
    /// </summary>
    public interface IHydraControlRuleConverter
    {
        /// <summary>
        /// Get all hydra default rules.
        /// </summary>
        /// <param name="runStartTime">Date and time of the run.</param>
        /// <param name="timeOfForecast">Time of forecast.</param>
        /// <param name="regulatedLinks">The regulated links.</param>
        /// <returns>String of hydraulic control rules.</returns>
        string GetDefaultRulesString(DateTime runStartTime, DateTime timeOfForecast, IList<Link> regulatedLinks);
    }
}
