// Stand-in for the host platform (not the real host): the in-memory entity store (the host's data).
using FendaVia.Em2s;
using FendaVia.Em2s.Execution;

namespace FendaVia.Em2s.Execution
{
    /// <summary>Reads the entities of the store.</summary>
    public interface IEntityStore
    {
        /// <summary>The entities of type <typeparamref name="T"/> (or derived), in insertion order.</summary>
        IEnumerable<T> GetEntities<T>();

        /// <summary>A snapshot of the entities of type <typeparamref name="T"/> (or derived), in insertion order.</summary>
        IReadOnlyList<T> GetAll<T>();
    }

    /// <summary>
    /// The host's entity store, kept in memory: entities by id, in insertion order. Thread-safe.
    /// </summary>
    public class InMemoryEntityStore : FendaVia.Influx.Execution.IExecutionEntityStore
    {
        private readonly object gate = new();
        private readonly OrderedDictionary<Guid, EntityBase> entities = new();
        private IServiceProvider services;

        /// <summary>
        /// The services of the application holding the store; given to every stored entity that has
        /// none (<see cref="EntityBase.ServiceProvider"/>).
        /// </summary>
        public IServiceProvider Services
        {
            get => services;
            set
            {
                lock (gate)
                {
                    services = value;
                    foreach (var entity in entities.Values)
                    {
                        entity.ServiceProvider ??= value;
                    }
                }
            }
        }

        public int Count
        {
            get
            {
                lock (gate)
                {
                    return entities.Count;
                }
            }
        }

        /// <summary>A snapshot of every entity, in insertion order.</summary>
        public IReadOnlyList<EntityBase> All
        {
            get
            {
                lock (gate)
                {
                    return entities.Values.ToList();
                }
            }
        }

        public IEnumerable<T> GetEntities<T>() => GetAll<T>();

        public IReadOnlyList<T> GetAll<T>()
        {
            lock (gate)
            {
                return entities.Values.OfType<T>().ToList();
            }
        }

        /// <summary>The entity of id <paramref name="id"/>; throws when the store has none.</summary>
        public EntityBase GetEntity(Guid id)
            => GetEntityIfExists(id) ?? throw new KeyNotFoundException($"The entity store holds no entity of id {id}.");

        /// <summary>The entity of id <paramref name="id"/>, or null.</summary>
        public EntityBase GetEntityIfExists(Guid id)
        {
            lock (gate)
            {
                return entities.GetValueOrDefault(id);
            }
        }

        public bool Contains(Guid id)
        {
            lock (gate)
            {
                return entities.ContainsKey(id);
            }
        }

        /// <summary>Adds a new entity; an entity of the same id already in the store is refused.</summary>
        public void Add(EntityBase entity)
        {
            CheckEntity(entity);
            lock (gate)
            {
                if (!entities.TryAdd(entity.Id, entity))
                {
                    throw new InvalidOperationException($"The entity store already holds an entity of id {entity.Id}.");
                }

                entity.ServiceProvider ??= services;
            }
        }

        public void AddRange(IEnumerable<EntityBase> items)
        {
            ArgumentNullException.ThrowIfNull(items);
            foreach (var entity in items)
            {
                Add(entity);
            }
        }

        /// <summary>Stores <paramref name="entity"/> in place of the entity of the same id, or adds it.</summary>
        public void Update(EntityBase entity)
        {
            CheckEntity(entity);
            lock (gate)
            {
                entities[entity.Id] = entity;
                entity.ServiceProvider ??= services;
            }
        }

        /// <summary>Removes the entity of id <paramref name="id"/>; returns whether there was one.</summary>
        public bool Remove(Guid id)
        {
            lock (gate)
            {
                return entities.Remove(id);
            }
        }

        public void Clear()
        {
            lock (gate)
            {
                entities.Clear();
            }
        }

        private static void CheckEntity(EntityBase entity)
        {
            ArgumentNullException.ThrowIfNull(entity);
            if (entity.Id == Guid.Empty)
            {
                throw new ArgumentException($"The {entity.GetType().Name} '{entity.Name}' has no id.", nameof(entity));
            }
        }
    }
}

namespace FendaVia.Influx.Execution
{
    /// <summary>The entity store as seen by execution services.</summary>
    public interface IExecutionEntityStore : IEntityStore
    {
        /// <summary>The entity of id <paramref name="id"/>; throws when the store has none.</summary>
        EntityBase GetEntity(Guid id);

        /// <summary>The entity of id <paramref name="id"/>, or null.</summary>
        EntityBase GetEntityIfExists(Guid id);
    }
}
