// Stand-in for the host platform (not the real host): the configurator's form metadata and
// configuration tree, recording what the module's builders declare.
using System.Linq.Expressions;
using FendaVia.Em2s;
using Lordetro.Em2s.Configuration.Services;
using Lordetro.Em2s.Configuration.Services.ConfigurationTree;

namespace Lordetro.Em2s.Configuration
{
    /// <summary>Declares the forms of entity types.</summary>
    public interface IFormMetadataBuilder
    {
        void Configure(IFormMetadataService metadataService);
    }
}

namespace Lordetro.Em2s.Configuration.Services
{
    /// <summary>How the fields of a type that are not listed are treated.</summary>
    public enum AllFieldsBehavior
    {
        /// <summary>Only the listed fields are shown.</summary>
        Hide,

        /// <summary>Every field is shown; the listed ones are placed.</summary>
        AutoShow,
    }

    public interface IFormMetadataService
    {
        FormTypeMetadata<T> ForType<T>(AllFieldsBehavior allFieldsBehavior = AllFieldsBehavior.Hide);
    }

    /// <summary>A group of fields on a form.</summary>
    public class FormGroup
    {
        internal FormGroup(string title, bool isExpanded, bool isComputedSeries)
        {
            Title = title;
            IsExpanded = isExpanded;
            IsComputedSeries = isComputedSeries;
        }

        public string Title { get; }

        public bool IsExpanded { get; }

        /// <summary>The group of the computed series.</summary>
        public bool IsComputedSeries { get; }

        public List<string> Fields { get; } = new();
    }

    /// <summary>The recorded form of one type.</summary>
    public abstract class FormTypeMetadata
    {
        protected FormTypeMetadata(Type type, AllFieldsBehavior allFieldsBehavior)
        {
            Type = type;
            AllFieldsBehavior = allFieldsBehavior;
        }

        public Type Type { get; }

        public AllFieldsBehavior AllFieldsBehavior { get; internal set; }

        public bool IsDropDownList { get; protected set; }

        /// <summary>Fields shown outside any group, in order.</summary>
        public List<string> Fields { get; } = new();

        public List<FormGroup> Groups { get; } = new();

        /// <summary>Every shown field, in order, grouped or not.</summary>
        public IEnumerable<string> AllShownFields => Fields.Concat(Groups.SelectMany(g => g.Fields));
    }

    /// <summary>Declares the form of <typeparamref name="T"/>; every call returns this builder.</summary>
    public class FormTypeMetadata<T> : FormTypeMetadata
    {
        private FormGroup currentGroup;

        internal FormTypeMetadata(AllFieldsBehavior allFieldsBehavior)
            : base(typeof(T), allFieldsBehavior)
        {
        }

        public FormTypeMetadata<T> AsDropDownList()
        {
            IsDropDownList = true;
            return this;
        }

        /// <summary>Opens a group; the fields shown next go into it until <see cref="EndGroup"/>.</summary>
        public FormTypeMetadata<T> BeginGroup(string title, bool isExpanded = true) => Begin(new FormGroup(title, isExpanded, false));

        /// <summary>Opens the group of the computed series.</summary>
        public FormTypeMetadata<T> BeginComputedSeriesGroup() => Begin(new FormGroup(null, true, true));

        public FormTypeMetadata<T> EndGroup()
        {
            if (currentGroup is null)
            {
                throw new InvalidOperationException($"EndGroup without an open group on the form of {Type}.");
            }

            currentGroup = null;
            return this;
        }

        /// <summary>Shows a field (a property or field of <typeparamref name="T"/>).</summary>
        public FormTypeMetadata<T> Show(Expression<Func<T, object>> field)
        {
            ArgumentNullException.ThrowIfNull(field);

            var body = field.Body is UnaryExpression { NodeType: ExpressionType.Convert } convert ? convert.Operand : field.Body;
            if (body is not MemberExpression member || member.Expression != field.Parameters[0])
            {
                throw new ArgumentException($"'{field}' does not select a member of {Type}.", nameof(field));
            }

            (currentGroup?.Fields ?? Fields).Add(member.Member.Name);
            return this;
        }

        private FormTypeMetadata<T> Begin(FormGroup group)
        {
            Groups.Add(group);
            currentGroup = group;
            return this;
        }
    }

    /// <summary>Records the forms declared by the builders.</summary>
    public class FormMetadataService : IFormMetadataService
    {
        private readonly Dictionary<Type, FormTypeMetadata> types = new();

        public IReadOnlyDictionary<Type, FormTypeMetadata> Types => types;

        public FormTypeMetadata<T> ForType<T>(AllFieldsBehavior allFieldsBehavior = AllFieldsBehavior.Hide)
        {
            if (types.TryGetValue(typeof(T), out var existing))
            {
                if (allFieldsBehavior != AllFieldsBehavior.Hide)
                {
                    existing.AllFieldsBehavior = allFieldsBehavior;
                }

                return (FormTypeMetadata<T>)existing;
            }

            var metadata = new FormTypeMetadata<T>(allFieldsBehavior);
            types.Add(typeof(T), metadata);
            return metadata;
        }
    }

    /// <summary>Declares the configuration tree.</summary>
    public interface IConfigurationTreeServiceBuilder
    {
        void Configure(IConfigurationTreeService treeService);
    }

    public interface IConfigurationTreeService
    {
        /// <summary>The shared node under which the model types go.</summary>
        ConfigurationTreeNode GetModelsNode();

        void AddNode(ConfigurationTreeNode node, string parentId);

        /// <summary>Declares how entities of <typeparamref name="TParent"/> hold their children in the tree.</summary>
        TypeHierarchy<TParent> HierarchyForType<TParent>();
    }

    /// <summary>A child type in the hierarchy of a parent type, in its own folder or not.</summary>
    public class TypeHierarchyChild
    {
        internal TypeHierarchyChild(Type childType, LocalizableString folderName)
        {
            ChildType = childType;
            FolderName = folderName;
        }

        public Type ChildType { get; }

        /// <summary>The folder holding the children, or null when they sit directly under the parent.</summary>
        public LocalizableString FolderName { get; }
    }

    /// <summary>The recorded children of one parent type.</summary>
    public abstract class TypeHierarchy
    {
        protected TypeHierarchy(Type parentType)
        {
            ParentType = parentType;
        }

        public Type ParentType { get; }

        /// <summary>The children, in declaration order.</summary>
        public List<TypeHierarchyChild> Children { get; } = new();
    }

    public class TypeHierarchy<TParent> : TypeHierarchy
    {
        internal TypeHierarchy()
            : base(typeof(TParent))
        {
        }

        public TypeHierarchy<TParent> AddChildInHierarchy<TChild>() => Add(typeof(TChild), null);

        public TypeHierarchy<TParent> AddChildInHierarchyAsFolder<TChild>(LocalizableString folderName)
        {
            ArgumentNullException.ThrowIfNull(folderName);
            return Add(typeof(TChild), folderName);
        }

        private TypeHierarchy<TParent> Add(Type childType, LocalizableString folderName)
        {
            if (Children.Any(c => c.ChildType == childType))
            {
                throw new InvalidOperationException($"{childType} is already a child of {ParentType}.");
            }

            Children.Add(new TypeHierarchyChild(childType, folderName));
            return this;
        }
    }

    /// <summary>Records the tree declared by the builders.</summary>
    public class ConfigurationTreeService : IConfigurationTreeService
    {
        /// <summary>Id of the shared models node.</summary>
        public const string ModelsNodeId = "Models";

        private readonly Dictionary<string, ConfigurationTreeNode> nodes = new(StringComparer.Ordinal);
        private readonly Dictionary<Type, TypeHierarchy> hierarchies = new();

        public ConfigurationTreeService()
        {
            Root = new ConfigurationTreeNode("Root", "Root");
            nodes.Add(Root.Id, Root);
            AddNode(new ConfigurationTreeNode(ModelsNodeId, "Models"), Root.Id);
        }

        public ConfigurationTreeNode Root { get; }

        public IReadOnlyDictionary<Type, TypeHierarchy> Hierarchies => hierarchies;

        public ConfigurationTreeNode GetModelsNode() => nodes[ModelsNodeId];

        /// <summary>The node of id <paramref name="id"/>, or null.</summary>
        public ConfigurationTreeNode FindNode(string id) => nodes.GetValueOrDefault(id);

        public void AddNode(ConfigurationTreeNode node, string parentId)
        {
            ArgumentNullException.ThrowIfNull(node);

            if (!nodes.TryGetValue(parentId ?? string.Empty, out var parent))
            {
                throw new InvalidOperationException($"No tree node has the id '{parentId}'.");
            }

            if (!nodes.TryAdd(node.Id, node))
            {
                throw new InvalidOperationException($"A tree node with the id '{node.Id}' already exists.");
            }

            parent.Children.Add(node);
        }

        public TypeHierarchy<TParent> HierarchyForType<TParent>()
        {
            if (!hierarchies.TryGetValue(typeof(TParent), out var hierarchy))
            {
                hierarchy = new TypeHierarchy<TParent>();
                hierarchies.Add(typeof(TParent), hierarchy);
            }

            return (TypeHierarchy<TParent>)hierarchy;
        }
    }
}

namespace Lordetro.Em2s.Configuration.Services.ConfigurationTree
{
    /// <summary>A node of the configuration tree.</summary>
    public class ConfigurationTreeNode
    {
        public ConfigurationTreeNode(string id, string name, LocalizableString displayName = null)
        {
            ArgumentException.ThrowIfNullOrEmpty(id);
            Id = id;
            Name = name;
            DisplayName = displayName ?? LocalizableString.FromString(name);
        }

        public string Id { get; }

        public string Name { get; }

        public LocalizableString DisplayName { get; }

        public List<ConfigurationTreeNode> Children { get; } = new();
    }

    /// <summary>A node listing the entities of one type.</summary>
    public class EntityContainerNode : ConfigurationTreeNode
    {
        internal EntityContainerNode(string id, string name, LocalizableString displayName, Type entityType, bool hierarchicalMode)
            : base(id, name, displayName)
        {
            EntityType = entityType;
            HierarchicalMode = hierarchicalMode;
        }

        public Type EntityType { get; }

        /// <summary>The entities are shown through the hierarchy declared for their type.</summary>
        public bool HierarchicalMode { get; }

        public static EntityContainerNodeBuilder Create<T>() => new(typeof(T));
    }

    public class EntityContainerNodeBuilder
    {
        private Type entityType;
        private bool hierarchicalMode;
        private LocalizableString displayName;
        private string name;

        internal EntityContainerNodeBuilder(Type entityType)
        {
            this.entityType = entityType;
        }

        public EntityContainerNodeBuilder WithEntityType(Type type)
        {
            entityType = type ?? throw new ArgumentNullException(nameof(type));
            return this;
        }

        public EntityContainerNodeBuilder WithHierarchicalMode(bool value)
        {
            hierarchicalMode = value;
            return this;
        }

        public EntityContainerNodeBuilder WithDisplayName(LocalizableString value)
        {
            displayName = value;
            return this;
        }

        public EntityContainerNodeBuilder WithName(string value)
        {
            name = value;
            return this;
        }

        /// <summary>The node; its id is the entity type's full name.</summary>
        public EntityContainerNode Build() =>
            new(entityType.FullName, name ?? entityType.Name, displayName, entityType, hierarchicalMode);
    }
}
