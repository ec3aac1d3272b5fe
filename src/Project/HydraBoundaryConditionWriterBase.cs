using System.Text;
using FendaVia.Em2s;
using FendaVia.Influx.Execution;
using FendaVia.Influx.Hydra.Entities;
using FendaVia.Influx.Model.Hydraulic;
using FendaVia.Influx.Model.Hydraulic.Execution;

namespace FendaVia.Influx.Hydra.Project;

public abstract class HydraBoundaryConditionWriterBase
{
    private readonly IExecutionEntityStore entityStore;

    protected HydraBoundaryConditionWriterBase(IExecutionEntityStore entityStore)
    {
        this.entityStore = entityStore;
    }

    /// <summary>
    ///     This method can take a set of <see cref="DateTime" /> that can contains discontinued period and full time
    ///     interval.
    ///     It is useful to find all time interval that has at least one time value between the given start and end date.
    /// </summary>
    internal static IEnumerable<TimeInterval> GetAllTimeIntervals(
        DateTime startTime,
        DateTime endTime,
        IEnumerable<DateTime> dateTimes,
        bool appendEndInterval = false)
    {
        ValidationHelper.IsNotNull(dateTimes);

        List<TimeInterval> intervalList = new List<TimeInterval>();
        if (!dateTimes.Any())
        {
            return intervalList;
        }

        // Acts as the closing time for the last interval when appendEndInterval is set.
        DateTime maxDateTime = DateTime.MaxValue.ToUniversalTime();
        DateTime[] dateTimeArray;
        if (appendEndInterval)
        {
            // We need always an 'closing' time for the last interval.
            dateTimeArray = dateTimes
                .Append(maxDateTime)
                .Distinct()
                .OrderBy(t => t)
                .ToArray();
        }
        else
        {
            dateTimeArray = dateTimes
                .Distinct()
                .OrderBy(t => t)
                .ToArray();
        }

        int index = 0;
        // Every interval runs from one distinct sorted time to the next, so n distinct times give
        // n - 1 intervals.
        DateTime start = dateTimeArray[index++];
        DateTime end = maxDateTime;
        while (index < dateTimeArray.Length)
        {
            end = dateTimeArray[index];

            // The times are distinct, so no interval has zero length.
            if (start != end)
            {
                intervalList.Add(new TimeInterval(start, end));
            }

            index++;
            start = end;
        }

        // Remove all the interval that have not time value between the given start and end date.
        // Which mean that the interval is far before the start or far after the end.
        return intervalList.Where(v => v.Start <= endTime && v.End >= startTime);
    }

    /// <summary>
    ///     Append to the given <paramref name="builder" /> a hydra sub model specification for the given
    ///     <paramref name="subModel" />
    /// </summary>
    internal void AppendSubModel(StringBuilder builder, string subModel)
    {
        ValidationHelper.IsNotNullOrWhiteSpace(subModel);

        builder.AppendLine("!----------------------------");
        builder.AppendLine($"! {subModel}");
        builder.AppendLine("!----------------------------");
        builder.AppendLine();

        builder.AppendLine($"$ CASE ( {subModel} )");
        builder.AppendLine();
    }

    /// <summary>
    ///     Append to the given <paramref name="builder" /> a hydra groupName information for the given
    ///     <paramref name="groupName" />
    /// </summary>
    internal void AppendGroupName(StringBuilder builder, string groupName)
    {
        ValidationHelper.IsNotNullOrWhiteSpace(groupName);

        builder.AppendLine("!----------------------------");
        builder.AppendLine($"! {groupName}");
        builder.AppendLine("!----------------------------");
        builder.AppendLine();
    }

    /// <summary>
    ///     Apply the given <paramref name="dataProlongationLimit" /> to the <paramref name="interval" />
    ///     <param name="timeOfForecast"><see cref="DateTime" /> that represents the time of forecast.</param>
    /// </summary>
    internal bool ApplyDataProlongationLimitAndValidateInterval(
        TimeInterval interval,
        DateTime timeOfForecast,
        DateTime start,
        DateTime end,
        DataProlongationLimit? dataProlongationLimit)
    {
        if (dataProlongationLimit != null)
        {
            // The limit is applied before clipping, so the prolongation is measured from the
            // sample's own time, not from the run start.
            ApplyDataProlongationLimit(interval, timeOfForecast, dataProlongationLimit);
        }

        // Mutates the interval in place; callers see the clipped Start and End.
        if (interval.End <= start)
        {
            return false;
        }

        if (interval.Start < start)
        {
            interval.Start = start;
        }

        if (interval.End > end)
        {
            interval.End = end;
        }

        // False for an interval that starts at or after the run end, so it is dropped.
        return interval.Start < end;
    }

    /// <summary>
    ///     Apply the given <paramref name="prolongationLimit" /> to the <paramref name="interval" />
    ///     <param name="timeOfForecast"><see cref="DateTime" /> that represents the time of forecast.</param>
    /// </summary>
    internal void ApplyDataProlongationLimit(
        TimeInterval interval,
        DateTime timeOfForecast,
        DataProlongationLimit prolongationLimit)
    {
        // Intervals ending at or before the forecast time take the hindcast limit, the others the
        // forecast limit; e.g. a 6 h forecast limit cuts 00:00–12:00 to 00:00–06:00.
        TimeSpan prolongation = interval.End <= timeOfForecast
            ? prolongationLimit.Hindcast
            : prolongationLimit.Forecast;
        if (interval.End - interval.Start <= prolongation)
        {
            return;
        }

        interval.End = interval.Start.Add(prolongation);
    }

    /// <summary>
    ///     Get the first value that has a time between <see cref="TimeInterval.Start" /> and
    ///     <see cref="TimeInterval.End" /> if no such value exist use the first value that has a time < <see cref="TimeInterval.Start" />.
    ///     In case that the given condition is the first one, we have to take the last value that has a time <=
    ///     <see cref="TimeInterval.Start" />.
    /// </summary>
    internal double GetIntervalConditionValue(
        TimeInterval interval,
        HydraulicModelElementBoundariesInput condition, bool isFirstInterval = false)
    {
        // Intervals come from the condition's own times, so this normally finds the sample at
        // interval.Start.
        double? value = condition.Values
            .FirstOrDefault(v => v.Time >= interval.Start && v.Time <= interval.End)?.Value;
        if (value == null)
        {
            value = condition.Values
                .FirstOrDefault(v => v.Time < interval.Start)?.Value;
        }

        // Special case for the first interval where we take all the interval.
        if (isFirstInterval)
        {
            // Overrides any value found above, because the first interval may have been clipped
            // forward to the run start and must take the last sample at or before it.
            value = condition.Values
                .LastOrDefault(v => v.Time <= interval.Start)?.Value;
        }

        if (value == null)
        {
            throw new InvalidOperationException("Something goes wrong, boundaries conditions '" +
                                                condition.ModelElementId +
                                                "' should contains at least one value.");
        }

        return value.Value;
    }

    protected DataProlongationLimit? GetDataProlongationLimit(HydraulicModelElementBoundariesInput condition)
    {
        if (entityStore.GetEntity(condition.ConfigurationId) is IDataProlongationLimit limit)
        {
            return limit.ProlongationLimit;
        }

        throw new InvalidOperationException(
            $"Boundary condition configuration {condition.ConfigurationId} was not found in the entity store.");
    }

    protected Node GetNode(HydraulicModelStructure modelStructure, string nodeIdentifier)
    {
        modelStructure.IsNotNull();
        nodeIdentifier.IsNotNullOrWhiteSpace();

        // SingleOrDefault throws when several nodes share the identifier, so identifiers must be
        // unique in the structure.
        Node? node =
            modelStructure
                .GetNodes(nodeIdentifier)
                .SingleOrDefault();
        if (node == null)
        {
            throw new NotFoundException("Node " + nodeIdentifier +
                                        " was not found in imported model structure.");
        }

        return node;
    }

    internal class TimeInterval
    {
        public TimeInterval(DateTime start, DateTime end)
        {
            // Both bounds must be UTC and ordered, which also holds for every interval the
            // generator builds.
            start.IsUtcDateTime();
            end.IsUtcDateTime();
            ValidationHelper.IsGreaterOrEqualThan(end, start);

            Start = start;
            End = end;
        }

        /// <summary>
        /// Setters are public because prolongation and clipping shorten intervals after they are
        /// built.
        /// </summary>
        public DateTime Start { get; set; }

        public DateTime End { get; set; }
    }
}
