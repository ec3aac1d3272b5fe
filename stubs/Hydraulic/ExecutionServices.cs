// Stand-in for the host platform (not the real host): progress of a running task, the options of
// the asynchronous query (simulation) the current code runs for, and the not-found error of a run.
namespace FendaVia.Influx.Model.Hydraulic
{
    /// <summary>
    /// The progress of a task the host runs (e.g. a model execution): its current status and the
    /// statuses it went through.
    /// </summary>
    public class TaskProgress
    {
        private readonly List<string> statuses = new List<string>();

        public TaskProgress()
        {
        }

        public TaskProgress(string name)
        {
            Name = name;
        }

        public string Name { get; }

        /// <summary>Gets the last status reported.</summary>
        public string Status { get; private set; }

        /// <summary>Gets the statuses reported so far, oldest first.</summary>
        public IReadOnlyList<string> Statuses
        {
            get
            {
                lock (statuses)
                    return statuses.ToArray();
            }
        }

        /// <summary>Reports a new status; empty statuses are ignored.</summary>
        public void Report(string status)
        {
            if (string.IsNullOrEmpty(status))
                return;

            lock (statuses)
            {
                statuses.Add(status);
                Status = status;
            }
        }
    }
}

namespace FendaVia.Influx.Execution
{
    /// <summary>
    /// Options of the asynchronous query the current code runs for; they flow with the
    /// asynchronous context.
    /// </summary>
    public static class InfluxAsyncQueryOptions
    {
        private static readonly AsyncLocal<Guid?> CurrentSimulationId = new AsyncLocal<Guid?>();

        /// <summary>Gets or sets the id of the simulation being run, or null outside a simulation.</summary>
        public static Guid? SimulationId
        {
            get => CurrentSimulationId.Value;
            set => CurrentSimulationId.Value = value;
        }
    }
}

namespace FendaVia.Influx.Execution
{
    /// <summary>Thrown when something a run needs (e.g. an element of the model) is not found.</summary>
    public class NotFoundException : Exception
    {
        public NotFoundException()
        {
        }

        public NotFoundException(string message)
            : base(message)
        {
        }

        public NotFoundException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
