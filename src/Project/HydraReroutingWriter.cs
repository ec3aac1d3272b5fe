/*
 * Formats rerouting conditions as text. Each condition becomes one line of six fields separated by
 * three spaces: source sub-model, destination sub-model, source node, destination node, mode and
 * value.
 */
using FendaVia.Em2s;
using FendaVia.Influx.Hydra.Execution;
using System.Collections.Generic;
using System.Text;

namespace FendaVia.Influx.Hydra.Project
{
    public class HydraReroutingWriter : IHydraReroutingWriter
    {
        public string Write(IList<HydraReroutingCondition> reroutingConditions)
        {
            // A null list throws, while an empty list returns an empty string.
            ValidationHelper.IsNotNull(reroutingConditions, nameof(reroutingConditions));

            var sb = new StringBuilder();

            foreach (var condition in reroutingConditions)
            {
                // Mode is formatted with "0" and Value with "0.000" in the Hydra culture, so a
                // value of 2.5 appears as "2.500".
                sb.AppendLine(
                    "{0}   {1}   {2}   {3}   {4}   {5}",
                    condition.ReroutedSubModel,
                    ReplaceEmptyValue(condition.DestinationSubModel),
                    condition.ReroutedNode,
                    ReplaceEmptyValue(condition.DestinationNode),
                    condition.Mode.ToString("0", Consts.HydraCulture),
                    condition.Value.ToString("0.000", Consts.HydraCulture));


            }
            return sb.ToString();
        }

        /// <summary>
        /// A null or empty destination becomes the text "null", so that field still holds a token
        /// instead of leaving a gap between separators.
        /// </summary>
        private static string ReplaceEmptyValue(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return "null";
            }
            return value;
        }
    }
}
