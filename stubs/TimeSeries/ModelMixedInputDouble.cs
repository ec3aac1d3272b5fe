// Stand-in for the host platform (not the real host): a model input mixed from several series.
using FendaVia.Em2s.TimeSeries;

namespace FendaVia.Influx.Entities
{
    /// <summary>
    /// A model input read from several scalar series in priority order (the first has the highest
    /// priority), with a default value and a hold time.
    /// </summary>
    public class ModelMixedInputDouble
    {
        /// <summary>The input series, highest priority first. Null entries are ignored.</summary>
        public IList<ScalarTimeSeries> Inputs { get; } = new List<ScalarTimeSeries>();

        /// <summary>The value used where no series has data, when <see cref="UseDefaultvalue"/> is set.</summary>
        public double DefaultValue { get; set; }

        public bool UseDefaultvalue { get; set; }

        /// <summary>
        /// How long a value is held after its time; <see cref="TimeSpan.Zero"/> holds it without limit.
        /// </summary>
        public TimeSpan HoldTime { get; set; }

        /// <summary>
        /// Raw read: at each time of the window that has samples, the sample of the first input
        /// with a valid, not missing one there (else the first input's sample, as stored), preceded
        /// by the latest valid sample before the window when it is within the hold time. Without any
        /// valid sample and with <see cref="UseDefaultvalue"/>, one default sample at the window start.
        /// Resampled read: per step time, the latest valid sample at or before it (from the above)
        /// when within the hold time, else the default value when used, else no sample for that step.
        /// </summary>
        public IList<DataSample<double>> GetScalarDataSamples(ModelInputDataQuery query)
        {
            ArgumentNullException.ThrowIfNull(query);

            var inputs = Inputs.Where(i => i != null).ToArray();
            var previous = GetPreviousValidSample(inputs, query.StartTime);
            var window = MergeWindow(inputs, query.StartTime, query.EndTime);

            var merged = new List<DataSample<double>>();
            if (previous != null)
            {
                merged.Add(previous);
            }

            merged.AddRange(window);

            if (!query.Resample)
            {
                if (UseDefaultvalue && !merged.Any(s => s.IsValidAndNotMissing()))
                {
                    merged.Add(new DataSample<double>(query.StartTime, DefaultValue));
                }

                return merged.OrderBy(s => s.Time).ToArray();
            }

            var valid = merged.Where(s => s.IsValidAndNotMissing()).ToArray();
            var result = new List<DataSample<double>>();
            var index = -1;
            foreach (var time in query.GetStepTimes())
            {
                while (index + 1 < valid.Length && valid[index + 1].Time <= time)
                {
                    index++;
                }

                var last = index >= 0 ? valid[index] : null;
                if (last != null && IsHeld(last.Time, time))
                {
                    result.Add(new DataSample<double>(time, last.Value));
                }
                else if (UseDefaultvalue)
                {
                    result.Add(new DataSample<double>(time, DefaultValue));
                }
            }

            return result;
        }

        private bool IsHeld(DateTime sampleTime, DateTime time) => HoldTime <= TimeSpan.Zero || time - sampleTime <= HoldTime;

        private DataSample<double> GetPreviousValidSample(IEnumerable<ScalarTimeSeries> inputs, DateTime start)
        {
            DataSample<double> best = null;
            foreach (var input in inputs)
            {
                var candidate = input.Samples.LastOrDefault(s => s.Time < start && s.IsValidAndNotMissing());
                // A later sample wins; at the same time the input of higher priority keeps its place.
                if (candidate != null && (best == null || candidate.Time > best.Time))
                {
                    best = candidate;
                }
            }

            return best != null && IsHeld(best.Time, start) ? best : null;
        }

        private static IEnumerable<DataSample<double>> MergeWindow(IReadOnlyList<ScalarTimeSeries> inputs, DateTime start, DateTime end)
        {
            var perInput = inputs.Select(i => i.GetBestDataSamples(start, end)).ToArray();
            return perInput
                .SelectMany(samples => samples)
                .Select(s => s.Time)
                .Distinct()
                .OrderBy(t => t)
                .Select(time =>
                {
                    var atTime = perInput.Select(samples => samples.FirstOrDefault(s => s.Time == time)).Where(s => s != null).ToArray();
                    return atTime.FirstOrDefault(s => s.IsValidAndNotMissing()) ?? atTime[0];
                });
        }
    }
}
