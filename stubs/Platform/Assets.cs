// Stand-in for the host platform (not the real host): asset providers synchronized by the host, and
// the context of saving an entity.
using FendaVia.Em2s;

namespace FendaVia.Influx.Package.Configuration
{
    /// <summary>Handed to an asset provider entity when the host synchronizes it.</summary>
    public class AssetConnectorContext
    {
    }

    /// <summary>What a synchronization changed.</summary>
    public class AssetProviderSynchronizationResult
    {
        internal AssetProviderSynchronizationResult(IEnumerable<EntityBase> added, IEnumerable<EntityBase> updated, IEnumerable<Guid> deleted)
        {
            AddedEntities = added.ToList();
            UpdatedEntities = updated.ToList();
            DeletedEntities = deleted.ToList();
        }

        public IReadOnlyList<EntityBase> AddedEntities { get; }

        public IReadOnlyList<EntityBase> UpdatedEntities { get; }

        public IReadOnlyList<Guid> DeletedEntities { get; }
    }

    public class AssetProviderSynchronizationResultBuilder
    {
        private IEnumerable<EntityBase> added = Enumerable.Empty<EntityBase>();
        private IEnumerable<EntityBase> updated = Enumerable.Empty<EntityBase>();
        private IEnumerable<Guid> deleted = Enumerable.Empty<Guid>();

        private AssetProviderSynchronizationResultBuilder()
        {
        }

        public static AssetProviderSynchronizationResultBuilder Create() => new();

        public AssetProviderSynchronizationResultBuilder WithAddedEntities(IEnumerable<EntityBase> entities)
        {
            added = entities ?? throw new ArgumentNullException(nameof(entities));
            return this;
        }

        public AssetProviderSynchronizationResultBuilder WithUpdatedEntities(IEnumerable<EntityBase> entities)
        {
            updated = entities ?? throw new ArgumentNullException(nameof(entities));
            return this;
        }

        public AssetProviderSynchronizationResultBuilder WithDeletedEntities(IEnumerable<Guid> ids)
        {
            deleted = ids ?? throw new ArgumentNullException(nameof(ids));
            return this;
        }

        public AssetProviderSynchronizationResult Build() => new(added, updated, deleted);
    }
}
