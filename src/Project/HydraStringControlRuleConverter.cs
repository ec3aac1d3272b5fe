/*
 * Builds the text block of time-based control conditions for a run and records which links it
 * regulates. ConvertControlRules groups the rules by sub-model and then by link, checks that each
 * link exists in the model structure, and hands each group to ConvertLinkControlRules. That method
 * resolves an action code and a value for each kept rule and writes one IF line per rule. Times in
 * those lines are hours relative to the time of forecast, so hindcast rules get negative offsets.
 */
using FendaVia.Em2s;
using FendaVia.Influx.Execution;
using FendaVia.Influx.Hydra.Entities;
using FendaVia.Influx.Model.Hydraulic;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace FendaVia.Influx.Hydra.Project
{
    public class HydraStringControlRuleConverter : HydraControlRuleBaseConverter, IHydraStringControlRuleConverter
    {
        public HydraStringControlRuleConverter(IExecutionEntityStore entityStore) : base(entityStore)
        {
        }

        public HydraControlRulesConversionResult ConvertControlRules(HydraControlRulesConversionContext context)
        {
            ValidationHelper.IsNotNull(context);

            var result = new HydraControlRulesConversionResult();
            var builder = new StringBuilder();

            foreach (var subModelControlRules in GroupControlRulesBySubModel(context.ControlRules, context.ModelStructure))
            {
                // A sub-model section header is written only when that sub-model has rules.
                if (subModelControlRules.Value.Count > 0)
                {
                    builder.AppendSubModelSection(subModelControlRules.Key);
                }
                foreach (var linkControlRules in subModelControlRules.Value.GroupBy(r => r.LinkId))
                {
			        var link = context.ModelStructure.GetLinks(new[] { linkControlRules.Key }).SingleOrDefault();
                    if (link == null)
                    {
                        throw new InvalidOperationException($"The RTC link {linkControlRules.Key} was not found in model structure.");
                    }

                    ConvertLinkControlRules(context, builder, link, linkControlRules.ToList());
                    // The link counts as regulated even when none of its rules ends up written.
                    result.RegulatedLinks.Add(link);
                }
            }
            result.ControlRulesString = builder.ToString();
            return result;
        }

        private void ConvertLinkControlRules(HydraControlRulesConversionContext context, StringBuilder builder, Link link, List<ControlRuleBase> linkControlRules)
        {
            var hydraType = link.GetHydraType();
            if (hydraType == null)
            {
                throw new InvalidOperationException("Hydra type is missing for element " + link.Id + ".");
            }

            var modelControlRules = FilterAndBuildControlRules(context.StartTime, context.TimeOfForecast, linkControlRules);
            if (modelControlRules.Any())
            {
                builder.AppendLinkNameAndType(link);
            }
            foreach (var controlRule in modelControlRules)
            {
                // The action is checked before the duration filter, so a rule with no known action
                // throws even if it would be skipped as too short.
                var action = HydraControlRuleActionResolver.GetControlRuleActionCode(link, controlRule);
                if (action == HydraControlRuleAction.Unknown)
                {
                    throw new InvalidOperationException($"{controlRule.Type.ToString("G")} rule action not found for element '{link.Id}' of type '{hydraType}'.");
                }

                // Rules lasting EpsilonHours or less are skipped.
                if ((controlRule.EndTime - controlRule.StartTime).TotalHours > EpsilonHours)
                {
                    var value = HydraControlRuleValueConverter.GetRegulationValue(context.TimeOfForecast, link, controlRule, GetControlRuleEntity(controlRule), hydraType);
                    AppendTimeValueCondition(builder, context.EndTime, controlRule.EndTime, action.ToString("G"), value, GetStartTimeOffset(context.TimeOfForecast, context.StartTime, controlRule.StartTime), GetEndTimeOffset(context.TimeOfForecast, controlRule.EndTime));
                }
            }
            // The blank line is written for every link, including one with no written rules.
            builder.AppendLine(); // Add a space line
        }

        /// <summary>
        /// A rule ending before the run end gets both bounds, while one reaching the run end gets
        /// only a start bound and holds to the end of the run. Example: offsets 2 and 5, action A
        /// and value 0.25 give "IF  ( TIME GT 2.000 ) AND ( TIME LT 5.000 ) THEN ( A  0.250 )".
        /// Numbers use Consts.HydraCulture with three decimals.
        /// </summary>
        internal static void AppendTimeValueCondition(StringBuilder builder, DateTime runEndTime, DateTime regulationEndTime, string action, double value, double regulationStartTimeOffset, double regulationEndTimeOffset)
        {
            if (regulationEndTime < runEndTime)
            {
                builder
                    .AppendFormat(Consts.HydraCulture, "IF  ( TIME GT {0:0.000} ) AND ( TIME LT {1:0.000} ) THEN ( {2}  {3:0.000} )",
                        regulationStartTimeOffset, regulationEndTimeOffset, action, value)
                    .AppendLine();
                return;
            }

            builder.AppendFormat(Consts.HydraCulture, "IF  ( TIME GT {0:0.000} ) THEN ( {1}  {2:0.000} )", regulationStartTimeOffset, action, value)
                .AppendLine();
        }

        private static double GetEndTimeOffset(DateTime timeOfForecast, DateTime intervalEnd)
        {
            return (intervalEnd - timeOfForecast).TotalHours;
        }

        /// <summary>
        /// Clamps a rule's start to the run start. With the forecast at 12:00 and the run start at
        /// 06:00 the floor is -6, so a rule starting at 03:00 (-9) is written as -6.
        /// </summary>
        private static double GetStartTimeOffset(DateTime timeOfForecast, DateTime start, DateTime intervalStart)
        {
            var startTimeOffset = (start - timeOfForecast).TotalHours;
            var regulationStartTimeOffset = (intervalStart - timeOfForecast).TotalHours;
            if (regulationStartTimeOffset < startTimeOffset)
            {
                regulationStartTimeOffset = startTimeOffset;
            }

            return regulationStartTimeOffset;
        }
    }

}
