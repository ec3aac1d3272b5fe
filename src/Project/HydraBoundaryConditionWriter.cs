/*
 * Renders hydraulic boundary conditions as text blocks. Conditions are grouped by sub-model and
 * then by group name, and each group gets the headers built in the base class. For each condition,
 * the value times are cut into consecutive intervals. Each interval is shortened by the configured
 * prolongation limit, clipped to the run window and given one value. The result is written as
 * timed step values, with an empty entry wherever the value lapses before the next one starts.
 */
using System.Text;
using FendaVia.Em2s;
using FendaVia.Influx.Execution;
using FendaVia.Influx.Hydra.Entities;
using FendaVia.Influx.Model.Hydraulic.Execution;
using FendaVia.Influx.TimeSeries;

namespace FendaVia.Influx.Hydra.Project;

public class HydraBoundaryConditionWriter : HydraBoundaryConditionWriterBase, IHydraBoundaryConditionWriter
{
    public HydraBoundaryConditionWriter(IExecutionEntityStore entityStore)
        : base(entityStore)
    {
    }

    /// <summary>
    /// Throws through the grouping helpers if any condition has no sub-model or group name. Group
    /// headers are written even when every condition in the group produces no block.
    /// </summary>
    public string WriteBoundaryConditions(BoundariesConditionsWriterContext context)
    {
        context.IsNotNull();

        StringBuilder sb = new StringBuilder();
        foreach (KeyValuePair<string, IList<HydraulicModelElementBoundariesInput>> conditionsForSubModel in
                 GroupConditionBySubModel(context.Conditions))
        {
            AppendSubModel(sb, conditionsForSubModel.Key);
            foreach (KeyValuePair<string, IList<HydraulicModelElementBoundariesInput>> conditionsForGroupName in
                     GroupConditionByGroupName(conditionsForSubModel.Value))
            {
                AppendGroupName(sb, conditionsForGroupName.Key);
                AppendVariablesBoundariesConditions(sb, context.TimeOfForecast, context.StartTime, context.EndTime,
                    conditionsForGroupName.Value);
            }
        }
        return sb.ToString();
    }

    /// <summary>
    /// Lists keep conditions in input order within each sub-model. A null or empty sub-model throws
    /// instead of forming a group of its own.
    /// </summary>
    private IDictionary<string, IList<HydraulicModelElementBoundariesInput>> GroupConditionBySubModel(
        IList<HydraulicModelElementBoundariesInput> conditions)
    {
        ValidationHelper.IsNotNull(conditions);
        ValidationHelper.AllItemsAreNotNull(conditions);

        Dictionary<string, IList<HydraulicModelElementBoundariesInput>> conditionsGroupedBySubmodel = new Dictionary<
            string,
            IList<HydraulicModelElementBoundariesInput>>();
        foreach (HydraulicModelElementBoundariesInput condition in conditions)
        {
            string subModel = condition.GetSubModel();
            if (string.IsNullOrEmpty(subModel))
            {
                throw new InvalidOperationException("SubModel not found for condition " + condition.ModelElementId +
                                                    ".");
            }

            if (!conditionsGroupedBySubmodel.ContainsKey(subModel))
            {
                conditionsGroupedBySubmodel.Add(subModel,
                    new List<HydraulicModelElementBoundariesInput>());
            }

            conditionsGroupedBySubmodel[subModel].Add(condition);
        }

        return conditionsGroupedBySubmodel;
    }

    /// <summary>
    /// Same grouping as the sub-model one, applied to the conditions of a single sub-model and
    /// keyed by group name.
    /// </summary>
    private IDictionary<string, IList<HydraulicModelElementBoundariesInput>> GroupConditionByGroupName(
        IList<HydraulicModelElementBoundariesInput> conditions)
    {
        ValidationHelper.IsNotNull(conditions);
        ValidationHelper.AllItemsAreNotNull(conditions);

        Dictionary<string, IList<HydraulicModelElementBoundariesInput>> conditionGroupedByName =
            new Dictionary<string, IList<HydraulicModelElementBoundariesInput>>();
        foreach (HydraulicModelElementBoundariesInput condition in conditions)
        {
            string groupName = condition.GetGroupName();
            if (string.IsNullOrEmpty(groupName))
            {
                throw new InvalidOperationException("GroupName not found for condition " + condition.ModelElementId +
                                                    ".");
            }

            if (!conditionGroupedByName.ContainsKey(groupName))
            {
                conditionGroupedByName.Add(groupName,
                    new List<HydraulicModelElementBoundariesInput>());
            }

            conditionGroupedByName[groupName].Add(condition);
        }

        return conditionGroupedByName;
    }

    private void AppendVariablesBoundariesConditions(StringBuilder sb, DateTime timeOfForecast, DateTime start,
        DateTime end, IEnumerable<HydraulicModelElementBoundariesInput> conditions)
    {
        ValidationHelper.IsNotNull(conditions);
        ValidationHelper.AllItemsAreNotNull(conditions);
        ValidationHelper.IsUtcDateTime(start);
        ValidationHelper.IsUtcDateTime(end);
        ValidationHelper.IsGreaterOrEqualThan(end, start);

        foreach (HydraulicModelElementBoundariesInput condition in conditions)
        {
            AppendVariablesBoundariesCondition(sb, timeOfForecast, start, end, condition);
        }
    }

    /// <summary>
    /// Example: values at 00:00 and 06:00, window 03:00–12:00, forecast time 06:00, hindcast limit
    /// 12h, forecast limit 2h. The interval [00:00,06:00] ends at the forecast time, so the
    /// hindcast limit applies, it stays whole and is clipped to [03:00,06:00]. The interval
    /// [06:00,max] is cut to [06:00,08:00]. Output: the CRENEAU header, then "03:00;" with the
    /// 00:00 value, "06:00;" with the 06:00 value, and an empty "08:00;" because 08:00 is before
    /// the window end.
    /// </summary>
    private void AppendVariablesBoundariesCondition(StringBuilder sb, DateTime timeOfForecast, DateTime start,
        DateTime end, HydraulicModelElementBoundariesInput condition)
    {
        // A missing configuration throws. A null limit leaves the intervals at full length.
        DataProlongationLimit? dataProlongationLimit = GetDataProlongationLimit(condition);

        List<TimeIntervalValue> intervalValues = new List<TimeIntervalValue>();
        bool isFirstInterval = true;
        // With the closing interval appended, the last value time also opens an interval reaching
        // DateTime.MaxValue, so that value runs to the window end unless the limit cuts it.
        foreach (TimeInterval interval in GetAllTimeIntervals(start, end,
                     condition.Values.Select(v => v.Time), true))
        {
            // Mutates the interval in place. It is shortened to the limit and clipped to
            // start..end, and it is rejected when nothing of it lies inside the window.
            if (ApplyDataProlongationLimitAndValidateInterval(interval, timeOfForecast, start, end,
                    dataProlongationLimit))
            {
                intervalValues.Add(
                    new TimeIntervalValue(interval, GetIntervalConditionValue(interval, condition, isFirstInterval)));
                // Only the first kept interval takes the last value at or before its clipped
                // start, so a window opening between two value times gets the earlier value.
                isFirstInterval = false;
            }
        }

        // An element with no usable interval writes nothing, not even its header line.
        if (intervalValues.Count == 0)
        {
            return;
        }

        AppendModelElement(sb, condition.ModelElementId);

        double? previousValue = null;
        for (int i = 0; i < intervalValues.Count; i++)
        {
            TimeIntervalValue intervalValue = intervalValues[i];
            // Values within 0.001 of the last written one are skipped, because they would look
            // alike at three decimals. For example, 2.0004 after 2.000 is dropped, while 2.002 is
            // written.
            if (!previousValue.HasValue || Math.Abs(intervalValue.Value - previousValue.Value) >= 0.001)
            {
                AppendStartValue(sb, intervalValue);
                previousValue = intervalValue.Value;
            }

            TimeIntervalValue? nextIntervalValue = GetNextIntervalValue(intervalValues, i);
            // True when this interval ends before the window end with nothing after it, or when
            // the next interval starts later than this one ends, as happens after the limit
            // shortens it.
            if (CanAppendEmptyValue(end, intervalValue, nextIntervalValue))
            {
                AppendEmptyValue(sb, intervalValue.End);
                // Reset so the first value after a gap is always written, even when it equals the
                // value before the gap.
                previousValue = null;
            }
        }

        // A blank line separates the blocks of successive elements.
        sb.AppendLine();
    }

    private static void AppendModelElement(StringBuilder sb, string modelElementId)
    {
        sb.AppendFormat(Consts.HydraCulture, "set %{0} = CRENEAU", modelElementId).AppendLine();
    }

    private static void AppendStartValue(StringBuilder sb, TimeIntervalValue intervalValue)
    {
        // The start time uses the Hydra date format and culture, and the value is written with
        // exactly three decimals.
        sb.AppendFormat(Consts.HydraCulture, "{0};{1:0.000}",
            intervalValue.Start.ToString(Consts.DateTimeFormat, Consts.HydraCulture), intervalValue.Value).AppendLine();
    }

    private static TimeIntervalValue? GetNextIntervalValue(List<TimeIntervalValue> intervalValues, int index)
    {
        // The last index has no successor, so the caller treats it as the end of the series.
        if (index >= intervalValues.Count - 1)
        {
            return null;
        }

        return intervalValues[index + 1];
    }

    private static bool CanAppendEmptyValue(DateTime endDateTime, TimeIntervalValue intervalValue,
        TimeIntervalValue? nextIntervalValue)
    {
        return nextIntervalValue == null && intervalValue.End < endDateTime ||
               nextIntervalValue != null && intervalValue.End != nextIntervalValue.Start;
    }

    private static void AppendEmptyValue(StringBuilder sb, DateTime dateTime)
    {
        // The time with a bare separator and no value marks where the previous value stops
        // applying.
        sb.AppendFormat(Consts.HydraCulture, "{0};", dateTime.ToString(Consts.DateTimeFormat, Consts.HydraCulture))
            .AppendLine();
    }

    /// <summary>
    /// A clipped interval paired with its chosen value. The base constructor checks again that both
    /// times are UTC and that end is not before start.
    /// </summary>
    private class TimeIntervalValue : TimeInterval
    {
        public double Value { get; }

        public TimeIntervalValue(TimeInterval interval, double value) : base(interval.Start, interval.End)
        {
            Value = value;
        }
    }
}
