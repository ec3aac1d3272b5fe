// Stand-in for the host platform (not the real host): configuration import (import services and the
// context through which they change the entity store).
using FendaVia.Em2s;
using FendaVia.Em2s.Execution;
using FendaVia.Influx.Service;

namespace FendaVia.Influx.Configuration
{
    /// <summary>An import service, registered under a key.</summary>
    public interface IConfigurationImport
    {
        void Import(IConfigurationImportContext context, byte[] fileContent);

        void Update(IConfigurationImportContext context, Guid entityTargetId, byte[] fileContent);
    }

    /// <summary>What an import reads and changes.</summary>
    public interface IConfigurationImportContext
    {
        /// <summary>The entities of the configuration, as they are now.</summary>
        IEnumerable<EntityBase> AllEntities { get; }

        /// <summary>A directory the import may work in.</summary>
        string WorkingDirectory { get; }

        void AddEntity(EntityBase entity);

        void UpdateEntity(EntityBase entity);

        void DeleteEntity(EntityBase entity);

        /// <summary>Hands a message (e.g. an import report) to the user.</summary>
        void ReportMessage(string message);
    }

    /// <summary>
    /// The import context of the configuration application: changes go straight into its entity store,
    /// and the added, updated and deleted entities are remembered.
    /// </summary>
    public class ImportContext : IConfigurationImportContext
    {
        private readonly InMemoryEntityStore store;
        private readonly List<EntityBase> added = new();
        private readonly List<EntityBase> updated = new();
        private readonly List<Guid> deleted = new();
        private readonly List<string> messages = new();

        public ImportContext(IConfigurationApplication application)
        {
            ArgumentNullException.ThrowIfNull(application);
            store = application.EntityStore ?? throw new ArgumentException("The application has no entity store.", nameof(application));
            WorkingDirectory = application.WorkingDirectory;
        }

        public IEnumerable<EntityBase> AllEntities => store.All;

        public string WorkingDirectory { get; }

        public IReadOnlyList<string> Messages => messages;

        public void AddEntity(EntityBase entity)
        {
            store.Add(entity);
            deleted.Remove(entity.Id);
            added.Add(entity);
        }

        public void UpdateEntity(EntityBase entity)
        {
            ArgumentNullException.ThrowIfNull(entity);
            if (!store.Contains(entity.Id))
            {
                throw new InvalidOperationException($"The entity {entity.Id} to update is not in the entity store.");
            }

            store.Update(entity);
            var index = added.FindIndex(e => e.Id == entity.Id);
            if (index >= 0)
            {
                added[index] = entity;
                return;
            }

            updated.RemoveAll(e => e.Id == entity.Id);
            updated.Add(entity);
        }

        public void DeleteEntity(EntityBase entity)
        {
            ArgumentNullException.ThrowIfNull(entity);
            if (!store.Remove(entity.Id))
            {
                throw new InvalidOperationException($"The entity {entity.Id} to delete is not in the entity store.");
            }

            updated.RemoveAll(e => e.Id == entity.Id);
            if (added.RemoveAll(e => e.Id == entity.Id) == 0)
            {
                deleted.Add(entity.Id);
            }
        }

        public void ReportMessage(string message) => messages.Add(message);

        public IEnumerable<EntityBase> GetAddedEntities() => added.ToList();

        public IEnumerable<EntityBase> GetUpdatedEntities() => updated.ToList();

        public IEnumerable<Guid> GetDeletedEntities() => deleted.ToList();
    }
}

namespace FendaVia.Influx.Service
{
    /// <summary>The configuration application: its entity store and working directory.</summary>
    public interface IConfigurationApplication
    {
        InMemoryEntityStore EntityStore { get; }

        string WorkingDirectory { get; }
    }

    public class ConfigurationApplication : IConfigurationApplication
    {
        public ConfigurationApplication(InMemoryEntityStore entityStore, string workingDirectory)
        {
            EntityStore = entityStore ?? throw new ArgumentNullException(nameof(entityStore));
            WorkingDirectory = workingDirectory;
        }

        public InMemoryEntityStore EntityStore { get; }

        public string WorkingDirectory { get; }
    }
}
