/*
 * Prepares a link's control rules for writing. External rules are kept apart, rules carrying a
 * control rule id are trimmed to the run window and to their data prolongation limits, and the
 * combined list is merged where adjacent intervals share a value. The entity store supplies, per
 * control rule id, the prolongation limit provider and the model rule entity. Start and end times
 * are changed on the rule instances passed in, not on copies. A separate helper groups rules by
 * the sub model name of their link.
 */
using FendaVia.Em2s.Core.Common.Entities;
using FendaVia.Influx.Execution;
using FendaVia.Influx.Hydra.Entities;
using FendaVia.Influx.Model.Hydraulic;
using System.Collections.Generic;

namespace FendaVia.Influx.Hydra.Project;

public abstract class HydraControlRuleBaseConverter
{
    protected const double EpsilonHours = 0.001;

    private readonly IExecutionEntityStore entityStore;

    protected HydraControlRuleBaseConverter(IExecutionEntityStore entityStore)
    {
        this.entityStore = entityStore;
    }

    /// <summary>
    /// Rules are grouped by ControlRuleId, and each id must resolve to an entity implementing
    /// IDataProlongationLimit. Without a limit, only the interval straddling the run start is
    /// clipped. With a limit, the hindcast and forecast limits are applied to separate subsets.
    /// </summary>
    internal IEnumerable<ControlRuleBase> ApplyDataProlongationLimitAndMergeRules(DateTime runStartTime, DateTime timeOfForecast, IEnumerable<ControlRuleBase> controlRules)
    {
        ValidationHelper.IsNotNull(controlRules);
        ValidationHelper.AllItemsAreNotNull(controlRules);
        ValidationHelper.IsUtcDateTime(timeOfForecast);
        // External rules are rejected before grouping, because the group key is dereferenced with
        // Key!.Value below.
        if (controlRules.Any(r => r.IsExternal()))
        {
            throw new InvalidOperationException("Data prolongation limit can only be applied to rules coming from aquadvanced (with a control rule id).");
        }

        var result = new List<ControlRuleBase>();
        foreach (var resultRuleGroup in controlRules.GroupBy(r => r.ControlRuleId).ToDictionary(r => r.Key, r => r.ToList()))
        {
            var aquadvancedRuleValueProvider = entityStore.GetEntity(resultRuleGroup.Key!.Value) as IDataProlongationLimit;
            if (aquadvancedRuleValueProvider is null)
            {
                throw new InvalidOperationException($"Control rule {resultRuleGroup.Key.Value} was not found in the entity store.");
            }

            var resultRules = resultRuleGroup.Value;
            if (aquadvancedRuleValueProvider.ProlongationLimit is null)
            {
                if (resultRules.Count > 0)
                {
                    ReduceIntervalStartTimeToRunPeriod(runStartTime, resultRules);
                }

                result.AddRange(resultRules);
            }
            else
            {
                // The split is by end time: a rule ending exactly at the forecast time takes the
                // hindcast limit, and one ending later takes the forecast limit, even if it starts
                // before the forecast.
                var reducedHindcastRules = ApplyProlongationLimit(
                    runStartTime,
                    aquadvancedRuleValueProvider.ProlongationLimit.Hindcast,
                    resultRules.Where(r => r.EndTime <= timeOfForecast));
                result.AddRange(reducedHindcastRules);

                var reducedForecastRules = ApplyProlongationLimit(
                    runStartTime,
                    aquadvancedRuleValueProvider.ProlongationLimit.Forecast,
                    resultRules.Where(r => r.EndTime > timeOfForecast));
                result.AddRange(reducedForecastRules);
            }
        }

        return result;
    }

    /// <summary>
    /// External rules pass through untouched, while internal ones are trimmed. Both sets are then
    /// merged together, and the merge re-sorts them by start time when there is more than one rule.
    /// </summary>
    internal IEnumerable<ControlRuleBase> FilterAndBuildControlRules(DateTime startTime, DateTime timeOfForecast, List<ControlRuleBase> linkControlRules)
    {
        var tempResult = new List<ControlRuleBase>();
        var externalRules = linkControlRules.Where(r => r.IsExternal()).ToList();
        if (externalRules.Count > 0)
        {
            tempResult.AddRange(externalRules);
        }

        var internalRules = linkControlRules.Where(r => !r.IsExternal()).ToList();
        if (internalRules.Count > 0)
        {
            tempResult.AddRange(ApplyDataProlongationLimitAndMergeRules(startTime, timeOfForecast, internalRules));
        }

        return ReduceControlRulesIntervals(tempResult);
    }

    /// <summary>
    /// Returns null when the rule has no id, or when the store's entity is not a
    /// ModelControlRuleBase.
    /// </summary>
    protected ModelControlRuleBase? GetControlRuleEntity(ControlRuleBase controlRule)
    {
        if (controlRule.ControlRuleId is not null)
        {
            return entityStore.GetEntityIfExists(controlRule.ControlRuleId!.Value) as ModelControlRuleBase;
        }

        return null;
    }

    /// <summary>
    /// Each rule's LinkId must match exactly one link; SingleOrDefault throws when several match.
    /// The link must also carry a sub model name. Within a group, rules keep their input order.
    /// </summary>
    protected static Dictionary<string, IList<ControlRuleBase>> GroupControlRulesBySubModel(IList<ControlRuleBase> controlRules, HydraulicModelStructure modelStructure)
    {
        ValidationHelper.IsNotNull(controlRules);
        ValidationHelper.AllItemsAreNotNull(controlRules);
        ValidationHelper.IsNotNull(modelStructure);
        var result = new Dictionary<string, IList<ControlRuleBase>>();
        foreach (var controlRule in controlRules)
        {
            var link = modelStructure.GetLinks(controlRule.LinkId)
                .SingleOrDefault();
            if (link is null)
            {
                throw new InvalidOperationException(
                    $"The RTC link {controlRule.LinkId} was not found in model structure.");
            }

            var subModelName = link.GetSubModel();
            if (string.IsNullOrEmpty(subModelName))
            {
                throw new InvalidOperationException($"Sub model extended property is missing for link {controlRule.LinkId}");
            }

            if (!result.ContainsKey(subModelName))
            {
                result.Add(subModelName, new List<ControlRuleBase>());
            }

            result[subModelName].Add(controlRule);
        }

        return result;
    }

    /// <summary>
    /// SingleOrDefault throws if more than one rule straddles the run start. Only that rule is
    /// clipped, and rules lying wholly before the run start are left as they are. For example, with
    /// a run start of 06:00, a rule from 04:00 to 08:00 becomes 06:00 to 08:00.
    /// </summary>
    private static void ReduceIntervalStartTimeToRunPeriod(DateTime runStartTime, List<ControlRuleBase> currentRules)
    {
        var intervalCoveringRunStart = currentRules.SingleOrDefault(r => r.StartTime < runStartTime && r.EndTime >= runStartTime);
        if (intervalCoveringRunStart is not null)
        {
            intervalCoveringRunStart.StartTime = runStartTime;
        }
    }

    /// <summary>
    /// Two rules merge when the earlier one's end equals the next one's start exactly and their
    /// values are equal; the surviving rule's EndTime is extended in place. For example, [0–2 v5],
    /// [2–4 v5], [4–6 v7] becomes [0–4 v5], [4–6 v7]. Lists of zero or one rule are returned as
    /// given.
    /// </summary>
    internal static IEnumerable<ControlRuleBase> ReduceControlRulesIntervals(IList<ControlRuleBase> rules)
    {
        ValidationHelper.IsNotNull(rules);
        ValidationHelper.AllItemsAreNotNull(rules);
        var reducedRules = new List<ControlRuleBase>();
        if (rules.Count <= 1)
        {
            return rules;
        }

        // ToList builds a new list, so the caller's list keeps its order even though its rule
        // objects get mutated.
        rules = rules.OrderBy(r => r.StartTime).ToList();
        var lastRule = rules[0];
        for (var index = 1; index < rules.Count; index++)
        {
            if (lastRule.EndTime == rules[index].StartTime && lastRule.Value == rules[index].Value)
            {
                lastRule.EndTime = rules[index].EndTime;
                // The last rule is only added inside the loop, here or at the else branch, because
                // nothing is added after the loop ends.
                if (index == rules.Count - 1)
                {
                    reducedRules.Add(lastRule);
                }
            }
            else
            {
                reducedRules.Add(lastRule);
                lastRule = rules[index];
                if (index == rules.Count - 1)
                {
                    reducedRules.Add(lastRule);
                }
            }
        }

        return reducedRules;
    }

    /// <summary>
    /// Cuts each period to at most the limit from its own start, drops it when it then ends before
    /// the run start, else moves a start before the run start up to it; e.g. a 10 h period with a
    /// 6 h limit ends 6 h after its start.
    /// </summary>
    private static IEnumerable<ControlRuleBase> ApplyProlongationLimit(DateTime runStartTime, TimeSpan prolongationLimit, IEnumerable<ControlRuleBase> rules)
    {
        List<ControlRuleBase> reducedRules = new();
        foreach (var rule in rules)
        {
            if (rule.EndTime - rule.StartTime > prolongationLimit)
            {
                rule.EndTime = rule.StartTime.Add(prolongationLimit);
            }

            // A rule ending exactly at the run start is kept, and its start is then moved to the
            // run start, leaving a zero-length interval.
            if (rule.EndTime < runStartTime)
            {
                continue;
            }

            if (rule.StartTime < runStartTime)
            {
                rule.StartTime = runStartTime;
            }

            reducedRules.Add(rule);
        }

        return reducedRules;
    }
}
