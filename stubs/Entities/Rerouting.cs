// Stand-in for the host platform (not the real host): the reroutings (flow diverted from one node
// to another for a period) and the in-memory manager that keeps them.
using FendaVia.Influx.SpecializedRepositories;

namespace FendaVia.Influx.SpecializedRepositories
{
    /// <summary>
    /// A rerouting: from <see cref="StartDate"/> to <see cref="EndDate"/>, the flow of a node is
    /// sent to another node (or out of the network when no destination is given).
    /// </summary>
    public class Rerouting
    {
        public Guid Id { get; set; } = Guid.NewGuid();

        public string ReroutedSubModel { get; set; }

        public string ReroutedNode { get; set; }

        public string DestinationSubModel { get; set; }

        public string DestinationNode { get; set; }

        /// <summary>Gets or sets the rerouting mode (1: <see cref="Value"/> is a percentage of the flow).</summary>
        public int Mode { get; set; }

        public decimal Value { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }
    }
}

namespace FendaVia.Influx.EquipmentConstraint
{
    /// <summary>
    /// Keeps the reroutings the operators enter.
    /// </summary>
    public interface IReroutingManager
    {
        /// <summary>Gets the reroutings in force at <paramref name="date"/> (start and end included).</summary>
        IEnumerable<Rerouting> Get(DateTime date);

        /// <summary>Gets every rerouting.</summary>
        IReadOnlyList<Rerouting> GetAll();

        /// <summary>Adds a rerouting, or replaces the one with the same id.</summary>
        void Save(Rerouting rerouting);

        /// <summary>Removes a rerouting; returns false when it was not there.</summary>
        bool Delete(Guid reroutingId);
    }

    /// <summary>
    /// The host's <see cref="IReroutingManager"/>: reroutings kept in memory.
    /// </summary>
    public class ReroutingManager : IReroutingManager
    {
        private readonly object sync = new();
        private readonly List<Rerouting> reroutings = new();

        public IEnumerable<Rerouting> Get(DateTime date)
        {
            lock (sync)
            {
                return reroutings.Where(r => r.StartDate <= date && r.EndDate >= date).ToList();
            }
        }

        public IReadOnlyList<Rerouting> GetAll()
        {
            lock (sync)
            {
                return reroutings.ToList();
            }
        }

        public void Save(Rerouting rerouting)
        {
            ArgumentNullException.ThrowIfNull(rerouting);
            if (rerouting.EndDate < rerouting.StartDate)
            {
                throw new ArgumentException("A rerouting cannot end before it starts.", nameof(rerouting));
            }

            lock (sync)
            {
                reroutings.RemoveAll(r => r.Id == rerouting.Id);
                reroutings.Add(rerouting);
            }
        }

        public bool Delete(Guid reroutingId)
        {
            lock (sync)
            {
                return reroutings.RemoveAll(r => r.Id == reroutingId) > 0;
            }
        }
    }
}
