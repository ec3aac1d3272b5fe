/*
 * Converts time window control rules into a rules text and records the links it handled.
 * ConvertControlRules groups rules by sub model through the base class and writes a section for
 * each non-empty group. Within a section it groups rules by link id and resolves each id against
 * the model structure. ConvertLinkControlRules keeps the rules built for the run's time window
 * that last longer than EpsilonHours. It writes one action header, then a start line per rule with
 * its regulation value, plus an end line with no value wherever a gap follows. RegulatedLinks
 * feeds the default rules file that HydraTimeControlRuleInputWriter writes.
 */
using System.Text;
using FendaVia.Em2s;
using FendaVia.Influx.Execution;
using FendaVia.Influx.Model.Hydraulic;

namespace FendaVia.Influx.Hydra.Project;

/// <summary>
/// This is the converter to support the import with control rules on time window.
/// </summary>
public class HydraTimeControlRuleConverter: HydraControlRuleBaseConverter, IHydraTimeControlRuleConverter
{
    /// <summary>
    /// Initializes a new instance of the <see cref="HydraTimeControlRuleConverter"/> class.
    /// </summary>
    /// <param name="entityStore">Entity store reference.</param>
    public HydraTimeControlRuleConverter(IExecutionEntityStore entityStore)
        : base(entityStore)
    {
    }

    /// <inheritdoc />
    public HydraControlRulesConversionResult ConvertControlRules(HydraControlRulesConversionContext context)
    {
        ValidationHelper.IsNotNull(context);
        
        var result = new HydraControlRulesConversionResult();
        var builder = new StringBuilder();
        foreach (var controlRuleGroup in GroupControlRulesBySubModel(context.ControlRules, context.ModelStructure))
        {
            // Skipping empty groups keeps a section header from being written with no links under
            // it.
            if (controlRuleGroup.Value.Count == 0)
            {
                continue;
            }
            
            HydraControlRuleStringWriterHelper.AppendSubModelSection(builder, controlRuleGroup.Key);

            var controlRulesByLinkName = controlRuleGroup.Value
                .GroupBy(r => r.LinkId)
                .ToDictionary(r => r.Key, r => r.ToList());

            foreach (var controlRulesByLink in controlRulesByLinkName)
            {
                // SingleOrDefault throws if several links share the id; no match throws the
                // explicit error below.
                var link = context.ModelStructure.GetLinks(controlRulesByLink.Key).SingleOrDefault();
                if (link == null)
                {
                    throw new InvalidOperationException($"The RTC link {controlRulesByLink.Key} was not found in model structure.");
                }

                ConvertLinkControlRules(context, builder, link, controlRulesByLink.Value);
                
                // The link is recorded even when all its rules are filtered out and only a blank
                // line was written for it.
                result.RegulatedLinks.Add(link);
            }
        }
        
        result.ControlRulesString = builder.ToString();

        return result;
    }

    private void ConvertLinkControlRules(HydraControlRulesConversionContext context, StringBuilder builder, Link link,
        List<ControlRuleBase> linkControlRules)
    {
        var elementHydraType = link.GetHydraType();
        if (!elementHydraType.HasValue)
        {
            throw new InvalidOperationException($"Hydra type is missing for element {link.Id}.");
        }
        
        // Only rules whose duration is strictly greater than EpsilonHours are kept.
        var validControlRules = FilterAndBuildControlRules(context.StartTime, context.TimeOfForecast, linkControlRules)
            .Where(controlRule => (controlRule.EndTime - controlRule.StartTime).TotalHours > EpsilonHours).ToArray();
        // The name and type line appears only when at least one rule survives the filter.
        if (validControlRules.Any())
        {
            HydraControlRuleStringWriterHelper.AppendLinkNameAndType(builder, link);
        }

        for(int index=0; index<validControlRules.Length; index++)
        {
            var controlRule = validControlRules[index];
            var ruleAction = HydraControlRuleActionResolver.GetControlRuleActionCode(link, controlRule);
            if (ruleAction == HydraControlRuleAction.Unknown)
            {
                throw new InvalidOperationException($"{controlRule.Type:G} rule action not found for element '{link.Id}' of type '{elementHydraType}'.");
            }

            // The action and interpolation header is written once, from the first rule's action.
            // Later rules' actions are only checked for Unknown.
            if (index == 0)
            {
                AppendActionAndInterpolation(builder, ruleAction);
            }

            // Control rule value calculation
            var controlRuleEntity = GetControlRuleEntity(controlRule);
            var regulationValue = HydraControlRuleValueConverter.GetRegulationValue(context.TimeOfForecast, link,
                controlRule,
                controlRuleEntity, elementHydraType.Value);

            AppendStartValue(builder, regulationValue, controlRule.StartTime);

            var nextControlRule = GetNextControlRule(validControlRules, index);
            
            // Example: rules 08:00–10:00 and 10:00–12:00 with a run EndTime of 14:00. The first
            // rule gets no end line because the next starts at 10:00. The second is last and ends
            // before 14:00, so a "12:00;" line closes the regulation. Had the first ended at
            // 09:00, an empty line at 09:00 would mark the gap.
            if (CanAppendEmptyValue(context, controlRule, nextControlRule))
            {
                AppendEmptyEndTimeValue(builder, controlRule.EndTime);
            }
        }

        builder.AppendLine();
    }

    private static bool CanAppendEmptyValue(HydraControlRulesConversionContext context, ControlRuleBase controlRule, ControlRuleBase nextControlRule)
    {
        return (nextControlRule == null && controlRule.EndTime < context.EndTime) ||
               (nextControlRule != null && controlRule.EndTime != nextControlRule.StartTime);
    }

    private static void AppendActionAndInterpolation(StringBuilder builder, HydraControlRuleAction ruleAction)
    {
        // The header is the action's enum name followed by CRENEAU.
        builder.AppendFormat(Consts.HydraCulture, "{0} CRENEAU", ruleAction.ToString("G")).AppendLine();
    }

    private static ControlRuleBase GetNextControlRule(IEnumerable<ControlRuleBase> controlRules, int index)
    {
        var controlRulesArray = controlRules.ToArray();
        // Returns null for the last index, which CanAppendEmptyValue reads as no following rule.
        return index < controlRulesArray.Length - 1 ? controlRulesArray[index + 1] : null;
    }
    
    private static void AppendStartValue(StringBuilder builder, double regulationValue, DateTime regulationStartTime)
    {
        // Writes the start time and the regulation value with three decimals, separated by a
        // semicolon.
        builder.AppendFormat(Consts.HydraCulture, "{0};{1:0.000}", regulationStartTime.ToString(Consts.DateTimeFormat, Consts.HydraCulture), regulationValue).AppendLine();
    }
    
    private static void AppendEmptyEndTimeValue(StringBuilder builder, DateTime regulationEndTime)
    {
        // The trailing semicolon with no value marks where regulation stops until the next start
        // line.
        builder.AppendFormat(Consts.HydraCulture, "{0};", regulationEndTime.ToString(Consts.DateTimeFormat, Consts.HydraCulture)).AppendLine();
    }
}
