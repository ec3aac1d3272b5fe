// Stand-in for the host platform (not the real host): hierarchies of the host (nodes of texts and
// entities) and the service that builds them by calling the registered extenders.
using FendaVia.Em2s;

namespace FendaVia.Influx.Hierarchies
{
    /// <summary>The names of the host's hierarchies.</summary>
    public static class StandardHierarchies
    {
        public const string System = "System";
    }

    /// <summary>The ids of the standard nodes every hierarchy starts with.</summary>
    public static class StandardNodes
    {
        public const string ModelsNodeId = "Models";
    }

    /// <summary>Adds nodes to a hierarchy while the host builds it.</summary>
    public interface IHierarchyBuilderExtender
    {
        void Extend(Hierarchy hierarchy);
    }

    public interface IHierarchyService
    {
        void RegisterHierarchyExtender(string hierarchyName, IHierarchyBuilderExtender extender);
    }

    /// <summary>A node of a hierarchy.</summary>
    public class HierarchyNode
    {
        private readonly List<HierarchyNode> children = new();

        public HierarchyNode(LocalizableString displayName)
            : this(Guid.NewGuid().ToString("N"), displayName)
        {
        }

        /// <summary>A node holding one entity node per entity.</summary>
        public HierarchyNode(LocalizableString displayName, IEnumerable<EntityBase> entities)
            : this(displayName)
        {
            ArgumentNullException.ThrowIfNull(entities);
            AddChildren(entities.Select(e => new EntityHierarchyNode(e)));
        }

        protected HierarchyNode(string id, LocalizableString displayName)
        {
            Id = id;
            DisplayName = displayName ?? throw new ArgumentNullException(nameof(displayName));
        }

        public string Id { get; }

        public LocalizableString DisplayName { get; }

        public HierarchyNode Parent { get; private set; }

        public IReadOnlyList<HierarchyNode> Children => children;

        public bool HasChildren => children.Count > 0;

        public void AddChild(HierarchyNode child)
        {
            ArgumentNullException.ThrowIfNull(child);
            if (child.Parent is not null)
            {
                throw new InvalidOperationException($"The node '{child.DisplayName}' already has a parent.");
            }

            child.Parent = this;
            children.Add(child);
        }

        public void AddChildren(IEnumerable<HierarchyNode> nodes)
        {
            ArgumentNullException.ThrowIfNull(nodes);
            foreach (var node in nodes)
            {
                AddChild(node);
            }
        }

        /// <summary>This node or its first descendant of id <paramref name="id"/>, or null.</summary>
        public HierarchyNode Find(string id)
        {
            if (Id == id)
            {
                return this;
            }

            return children.Select(c => c.Find(id)).FirstOrDefault(n => n is not null);
        }

        /// <summary>This node and all its descendants, depth first.</summary>
        public IEnumerable<HierarchyNode> DescendantsAndSelf() => children.SelectMany(c => c.DescendantsAndSelf()).Prepend(this);

        public override string ToString() => DisplayName.ToString();
    }

    /// <summary>A node standing for an entity; its id is the entity's id.</summary>
    public class EntityHierarchyNode : HierarchyNode
    {
        public EntityHierarchyNode(EntityBase entity)
            : base((entity ?? throw new ArgumentNullException(nameof(entity))).Id.ToString(), LocalizableString.FromString(entity.Name))
        {
            Entity = entity;
        }

        public EntityBase Entity { get; }
    }

    /// <summary>A hierarchy: a root holding the standard nodes, then what the extenders add.</summary>
    public class Hierarchy
    {
        public Hierarchy(string name)
        {
            Name = name;
            Root = new StandardNode(name, name);
            Root.AddChild(new StandardNode(StandardNodes.ModelsNodeId, "Models"));
        }

        public string Name { get; }

        public HierarchyNode Root { get; }

        /// <summary>The node of id <paramref name="id"/>, or null.</summary>
        public HierarchyNode Find(string id) => Root.Find(id);

        private sealed class StandardNode(string id, string name) : HierarchyNode(id, LocalizableString.FromString(name));
    }

    /// <summary>Keeps the extenders of each hierarchy and builds hierarchies with them.</summary>
    public class HierarchyService : IHierarchyService
    {
        private readonly Dictionary<string, List<IHierarchyBuilderExtender>> extenders = new(StringComparer.Ordinal);

        public void RegisterHierarchyExtender(string hierarchyName, IHierarchyBuilderExtender extender)
        {
            ArgumentException.ThrowIfNullOrEmpty(hierarchyName);
            ArgumentNullException.ThrowIfNull(extender);

            lock (extenders)
            {
                if (!extenders.TryGetValue(hierarchyName, out var list))
                {
                    extenders.Add(hierarchyName, list = new List<IHierarchyBuilderExtender>());
                }

                list.Add(extender);
            }
        }

        /// <summary>The extenders registered for <paramref name="hierarchyName"/>, in registration order.</summary>
        public IReadOnlyList<IHierarchyBuilderExtender> GetExtenders(string hierarchyName)
        {
            lock (extenders)
            {
                return extenders.TryGetValue(hierarchyName, out var list) ? list.ToArray() : Array.Empty<IHierarchyBuilderExtender>();
            }
        }

        /// <summary>Builds the hierarchy <paramref name="hierarchyName"/> by calling its extenders in order.</summary>
        public Hierarchy BuildHierarchy(string hierarchyName)
        {
            var hierarchy = new Hierarchy(hierarchyName);
            foreach (var extender in GetExtenders(hierarchyName))
            {
                extender.Extend(hierarchy);
            }

            return hierarchy;
        }
    }
}
