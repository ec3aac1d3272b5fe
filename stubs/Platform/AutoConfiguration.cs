// Stand-in for the host platform (not the real host): auto-configuration of a configuration version
// and the context of saving an entity.
using FendaVia.Em2s;
using FendaVia.Em2s.Execution;
using FendaVia.Em2s.TimeSeries;

namespace FendaVia.Influx.AutoConfigurators
{
    /// <summary>Completes the entities of a configuration version.</summary>
    public interface IConfigurationVersionAutoConfigurator
    {
        void Configure(IAutoConfigurationVersionContext context);
    }

    public interface IAutoConfigurationVersionContext
    {
        /// <summary>The entities of the configuration version.</summary>
        IEnumerable<EntityBase> Entities { get; }

        /// <summary>The configuration's quantity for a standard quantity, or null when it has none.</summary>
        Quantity GetQuantity(StandardQuantities quantity);

        /// <summary>Saves a changed entity.</summary>
        void UpdateEntity(EntityBase entity);
    }

    /// <summary>Auto-configuration over the entity store; remembers the updated entities.</summary>
    public class AutoConfigurationVersionContext : IAutoConfigurationVersionContext
    {
        private readonly InMemoryEntityStore store;
        private readonly IReadOnlyDictionary<StandardQuantities, Quantity> quantities;
        private readonly List<EntityBase> updated = new();

        public AutoConfigurationVersionContext(InMemoryEntityStore store, IReadOnlyDictionary<StandardQuantities, Quantity> quantities)
        {
            this.store = store ?? throw new ArgumentNullException(nameof(store));
            this.quantities = quantities ?? throw new ArgumentNullException(nameof(quantities));
        }

        public IEnumerable<EntityBase> Entities => store.All;

        public IReadOnlyList<EntityBase> UpdatedEntities => updated;

        public Quantity GetQuantity(StandardQuantities quantity) => quantities.GetValueOrDefault(quantity);

        /// <summary>Saves a changed entity the way the host saves one: its save hook (an Influx entity), then the store.</summary>
        public void UpdateEntity(EntityBase entity)
        {
            ArgumentNullException.ThrowIfNull(entity);
            if (entity is FendaVia.Influx.Entities.InfluxEntityBase influxEntity)
            {
                influxEntity.SaveInfluxEntity(new FendaVia.Influx.Entities.InfluxEntitySaveChangesContext(quantities));
            }

            store.Update(entity);
            if (!updated.Contains(entity))
            {
                updated.Add(entity);
            }
        }
    }
}

namespace FendaVia.Influx.Entities
{
    /// <summary>Handed to an entity when it is saved.</summary>
    public interface IInfluxEntitySaveChangesContext
    {
        /// <summary>The configuration's quantity for a standard quantity, or null when it has none.</summary>
        Quantity GetQuantity(StandardQuantities quantity);
    }

    public class InfluxEntitySaveChangesContext : IInfluxEntitySaveChangesContext
    {
        private readonly IReadOnlyDictionary<StandardQuantities, Quantity> quantities;

        public InfluxEntitySaveChangesContext(IReadOnlyDictionary<StandardQuantities, Quantity> quantities)
        {
            this.quantities = quantities ?? throw new ArgumentNullException(nameof(quantities));
        }

        public Quantity GetQuantity(StandardQuantities quantity) => quantities.GetValueOrDefault(quantity);
    }
}
