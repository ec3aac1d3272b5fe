// Stand-in for the host platform (not the real host): the entity model (entities, references
// between entities, entity collections) and the validation hooks the host calls on them.
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using FendaVia.Em2s.Configuration;
using FendaVia.Influx.Execution;

namespace FendaVia.Em2s
{
    /// <summary>
    /// Base of every entity the host stores: an id, a name, a parent in the configuration tree and
    /// the validation hooks.
    /// </summary>
    public abstract class EntityBase : IContextualValidatableObject
    {
        private EntityBase parent;
        private Guid? parentId;

        protected EntityBase()
        {
            Id = Guid.NewGuid();
        }

        /// <summary>Gets or sets the unique id of the entity.</summary>
        public Guid Id { get; set; }

        /// <summary>Gets or sets the name of the entity.</summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the parent entity (e.g. the model that owns an equipment). When only
        /// <see cref="ParentId"/> is known, the parent is looked up in the entity store of
        /// <see cref="ServiceProvider"/>.
        /// </summary>
        public EntityBase Parent
        {
            get
            {
                if (parent == null && ParentId.HasValue
                    && ServiceProvider?.GetService(typeof(IExecutionEntityStore)) is IExecutionEntityStore store)
                {
                    parent = store.GetEntityIfExists(ParentId.Value);
                }

                return parent;
            }

            set
            {
                parent = value;
                parentId = value?.Id;
            }
        }

        /// <summary>Gets or sets the id of the parent entity; setting another id drops the known parent.</summary>
        public Guid? ParentId
        {
            get => parentId;
            set
            {
                if (parent != null && parent.Id != value)
                {
                    parent = null;
                }

                parentId = value;
            }
        }

        /// <summary>Gets or sets the services of the application that holds the entity.</summary>
        public IServiceProvider ServiceProvider { get; set; }

        /// <summary>
        /// Validates the entity: the data annotations of its public properties, the parts it holds
        /// that validate themselves (<see cref="IContextualValidatableObject"/> values, alone or in a
        /// plain collection, that are not entities), then <see cref="OnValidate(IObjectValidationContext)"/>,
        /// then, within a configuration version, <see cref="OnValidate(IConfigurationVersionObjectValidationContext)"/>.
        /// </summary>
        public void Validate(IObjectValidationContext context)
        {
            ArgumentNullException.ThrowIfNull(context);

            var results = new List<ValidationResult>();
            if (!Validator.TryValidateObject(this, new ValidationContext(this), results, true))
            {
                foreach (var result in results)
                {
                    context.AddError(result.ErrorMessage);
                }
            }

            foreach (var part in GetValidatableParts())
            {
                part.Validate(context);
            }

            OnValidate(context);

            if (context is IConfigurationVersionObjectValidationContext versionContext)
            {
                OnValidate(versionContext);
            }
        }

        private IEnumerable<IContextualValidatableObject> GetValidatableParts()
        {
            foreach (var property in ReflectionTools.GetProperties(GetType()).Where(p => p.IsDataMember()))
            {
                var value = property.GetValue(this);
                var items = value is System.Collections.IEnumerable sequence && value is not string && value is not IEntityCollection
                    ? sequence.Cast<object>()
                    : new[] { value };
                foreach (var part in items.OfType<IContextualValidatableObject>().Where(item => item is not EntityBase))
                {
                    yield return part;
                }
            }
        }

        /// <summary>Entity specific checks.</summary>
        protected virtual void OnValidate(IObjectValidationContext context)
        {
        }

        /// <summary>Entity specific checks that need the configuration version.</summary>
        protected virtual void OnValidate(IConfigurationVersionObjectValidationContext context)
        {
        }

        public override string ToString() => string.IsNullOrEmpty(Name) ? $"{GetType().Name} {Id}" : Name;
    }

    /// <summary>
    /// A reference from an entity to another entity, either embedded (owned by the referencing
    /// entity) or shared.
    /// </summary>
    public interface IEntityReference
    {
        /// <summary>Gets whether the referenced entity is owned by the referencing entity.</summary>
        bool IsEmbedded { get; }

        /// <summary>Gets the id of the referenced entity, if any.</summary>
        Guid? EntityId { get; }

        /// <summary>Gets the referenced entity, if any.</summary>
        EntityBase Instance { get; }

        /// <summary>Gets the type of entity the reference points to.</summary>
        Type EntityType { get; }

        /// <summary>Resolves the referenced entity by id when only the id is known.</summary>
        void Resolve(Func<Guid, EntityBase> lookup);
    }

    /// <summary>
    /// A reference to an entity of type <typeparamref name="T"/>.
    /// </summary>
    public class EntityReference<T> : IEntityReference
        where T : EntityBase
    {
        private T instance;

        public EntityReference()
            : this(false)
        {
        }

        public EntityReference(bool isEmbedded)
        {
            IsEmbedded = isEmbedded;
        }

        public bool IsEmbedded { get; }

        public Guid? EntityId { get; set; }

        /// <summary>Gets or sets the referenced entity; setting it also sets <see cref="EntityId"/>.</summary>
        public T Instance
        {
            get => instance;
            set
            {
                instance = value;
                EntityId = value?.Id;
            }
        }

        EntityBase IEntityReference.Instance => Instance;

        public Type EntityType => typeof(T);

        public void Resolve(Func<Guid, EntityBase> lookup)
        {
            ArgumentNullException.ThrowIfNull(lookup);
            if (EntityId.HasValue && (instance == null || instance.Id != EntityId.Value))
            {
                instance = lookup(EntityId.Value) as T;
            }
        }
    }

    /// <summary>
    /// A collection of entities held by an entity.
    /// </summary>
    public interface IEntityCollection
    {
        /// <summary>Gets the type of the entities.</summary>
        Type ItemType { get; }

        /// <summary>Gets the entities.</summary>
        IEnumerable<object> Items { get; }
    }

    /// <summary>
    /// A collection of entities of type <typeparamref name="T"/> held by an entity.
    /// </summary>
    public class EntityCollection<T> : IEntityCollection
    {
        public EntityCollection()
        {
            Collection = new Collection<T>();
        }

        public EntityCollection(IEnumerable<T> items)
        {
            Collection = new Collection<T>(items?.ToList() ?? new List<T>());
        }

        /// <summary>Gets the entities.</summary>
        public IList<T> Collection { get; }

        public Type ItemType => typeof(T);

        IEnumerable<object> IEntityCollection.Items => Collection.Cast<object>();
    }
}
