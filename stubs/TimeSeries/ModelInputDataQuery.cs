// Stand-in for the host platform (not the real host): the window a model input is read over.
namespace FendaVia.Influx.Entities
{
    /// <summary>
    /// A read of a model input over [StartTime, EndTime]. With a time step and resampling, the
    /// input answers one value per step (StartTime, StartTime + step, ... up to EndTime); otherwise
    /// it answers its raw samples of the window plus the last one before it.
    /// </summary>
    public class ModelInputDataQuery
    {
        public ModelInputDataQuery(DateTime startTime, DateTime endTime)
        {
            if (endTime < startTime)
            {
                throw new ArgumentException("The end of the window is before its start.", nameof(endTime));
            }

            StartTime = startTime;
            EndTime = endTime;
        }

        public ModelInputDataQuery(DateTime startTime, DateTime endTime, TimeSpan timeStep)
            : this(startTime, endTime, timeStep, true)
        {
        }

        public ModelInputDataQuery(DateTime startTime, DateTime endTime, TimeSpan timeStep, bool resample)
            : this(startTime, endTime)
        {
            if (resample && timeStep <= TimeSpan.Zero)
            {
                throw new ArgumentOutOfRangeException(nameof(timeStep), timeStep, "The time step must be positive.");
            }

            TimeStep = timeStep;
            Resample = resample;
        }

        public DateTime StartTime { get; }

        public DateTime EndTime { get; }

        /// <summary>The step of the answer; null for a raw read.</summary>
        public TimeSpan? TimeStep { get; }

        /// <summary>True when the answer is one value per <see cref="TimeStep"/>.</summary>
        public bool Resample { get; }

        /// <summary>The step times of a resampled read: StartTime, StartTime + step, ... &lt;= EndTime.</summary>
        public IEnumerable<DateTime> GetStepTimes()
        {
            if (!Resample || TimeStep is not { } step)
            {
                yield break;
            }

            for (var time = StartTime; time <= EndTime; time = time.Add(step))
            {
                yield return time;
                if (EndTime - time < step)
                {
                    yield break;
                }
            }
        }
    }
}
