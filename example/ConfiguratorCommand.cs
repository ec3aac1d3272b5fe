/*
 * Renders the host's configurator setup and system hierarchy as indented text, two spaces per
 * depth level, with top-level items at depth 1. PrintFormsAndTree lists the configurator's entity
 * types, then every form from BuildFormMetadata with its flags, loose fields and groups, then
 * walks the configuration tree from its root. Under a container in hierarchical mode, the
 * parent-child type declarations of the tree service are expanded recursively. A set of the types
 * on the current path keeps that expansion from looping when types refer back to each other.
 * PrintHierarchy walks the nodes of BuildHierarchy in the same way.
 */
using FendaVia.Influx.Hierarchies;
using FendaVia.Influx.Hosting;
using Lordetro.Em2s.Configuration.Services;
using Lordetro.Em2s.Configuration.Services.ConfigurationTree;

namespace Hydra.Example;

/// <summary>
/// The host's screens, as text: the form layout and the configurator tree the module declares, and
/// the system hierarchy built from the entity store.
/// </summary>
public static class ConfiguratorCommand
{
    /// <summary>Command "forms": the forms declared by the form builders, then the configurator tree.</summary>
    public static int PrintFormsAndTree(StandInHost host, TextWriter output)
    {
        // The names are sorted, so this line does not depend on the order in which the types were
        // registered.
        output.WriteLine($"Entity types registered for the configurator: {string.Join(", ", host.Configurator.ObjectEntityTypes.Select(t => t.Name).Order())}");
        output.WriteLine();

        output.WriteLine($"Forms ({string.Join(", ", host.Configurator.FormMetadataBuilderTypes.Select(t => t.Name))}):");
        foreach (var form in host.BuildFormMetadata().Types.Values)
        {
            var flags = new List<string>();
            if (form.IsDropDownList)
            {
                flags.Add("drop-down list");
            }

            if (form.AllFieldsBehavior == AllFieldsBehavior.AutoShow)
            {
                flags.Add("all fields shown");
            }

            // The flags appear in parentheses only when at least one applies; a drop-down form
            // that shows all fields prints as "  X (drop-down list, all fields shown)".
            output.WriteLine($"  {form.Type.Name}{(flags.Count > 0 ? $" ({string.Join(", ", flags)})" : string.Empty)}");
            foreach (var field in form.Fields)
            {
                output.WriteLine($"    {field}");
            }

            foreach (var group in form.Groups)
            {
                // A computed-series group has no title to print; any other title is quoted.
                var title = group.IsComputedSeries ? "computed series" : $"\"{group.Title}\"";
                output.WriteLine($"    group {title}{(group.IsExpanded ? string.Empty : " (collapsed)")}");
                foreach (var field in group.Fields)
                {
                    output.WriteLine($"      {field}");
                }
            }
        }

        output.WriteLine();
        output.WriteLine($"Configurator tree ({string.Join(", ", host.Configurator.TreeBuilderTypes.Select(t => t.Name))}):");
        var tree = host.BuildConfigurationTree();
        // Starting at depth 1 indents the root by two spaces under the heading.
        PrintTreeNode(tree, tree.Root, 1, output);
        return 0;
    }

    /// <summary>The system hierarchy, built through the registered extenders, as an indented tree.</summary>
    public static void PrintHierarchy(StandInHost host, TextWriter output)
    {
        var hierarchy = host.BuildHierarchy();
        output.WriteLine($"Hierarchy \"{hierarchy.Name}\":");
        PrintHierarchyNode(hierarchy.Root, 1, output);
    }

    private static void PrintHierarchyNode(HierarchyNode node, int depth, TextWriter output)
    {
        // There are three cases. An entity node shows its entity's runtime type in brackets. A
        // non-entity node directly under an entity node that has no children is marked "(none)".
        // Any other node shows only its display name.
        var text = node is EntityHierarchyNode entityNode
            ? $"{node.DisplayName} [{entityNode.Entity.GetType().Name}]"
            : node.Parent is EntityHierarchyNode && !node.HasChildren ? $"{node.DisplayName} (none)" : $"{node.DisplayName}";
        output.WriteLine($"{new string(' ', depth * 2)}{text}");
        foreach (var child in node.Children)
        {
            PrintHierarchyNode(child, depth + 1, output);
        }
    }

    private static void PrintTreeNode(ConfigurationTreeService tree, ConfigurationTreeNode node, int depth, TextWriter output)
    {
        var indent = new string(' ', depth * 2);
        if (node is EntityContainerNode container)
        {
            // The line shows the display name, the internal name in quotes, the contained entity
            // type, and ", hierarchical" when that mode is on.
            output.WriteLine($"{indent}{node.DisplayName} (name \"{node.Name}\"; entities {container.EntityType.Name}{(container.HierarchicalMode ? ", hierarchical" : string.Empty)})");
            if (container.HierarchicalMode)
            {
                // The seen set starts with the container's own type, so a child type equal to it
                // is printed but not expanded again. The declared type tree is printed one level
                // deeper than the container, before the container's child nodes.
                PrintTypeHierarchy(tree, container.EntityType, depth + 1, new HashSet<Type> { container.EntityType }, output);
            }
        }
        else
        {
            output.WriteLine($"{indent}{node.DisplayName}");
        }

        foreach (var child in node.Children)
        {
            PrintTreeNode(tree, child, depth + 1, output);
        }
    }

    /// <summary>The children declared for <paramref name="parentType"/>, and theirs in turn.</summary>
    private static void PrintTypeHierarchy(ConfigurationTreeService tree, Type parentType, int depth, HashSet<Type> seen, TextWriter output)
    {
        // A type with no declared hierarchy ends the recursion with nothing printed.
        if (!tree.Hierarchies.TryGetValue(parentType, out var hierarchy))
        {
            return;
        }

        var indent = new string(' ', depth * 2);
        foreach (var child in hierarchy.Children)
        {
            var childDepth = depth;
            // A folder line takes the current depth and pushes its type one level deeper: at depth
            // 3 the folder is indented 6 spaces and the type 8.
            if (child.FolderName is not null)
            {
                output.WriteLine($"{indent}folder \"{child.FolderName}\"");
                childDepth++;
            }

            output.WriteLine($"{new string(' ', childDepth * 2)}{child.ChildType.Name}");
            // Add returns false when the type is already on the current path; the type is then
            // printed but not expanded, which stops a cycle.
            if (seen.Add(child.ChildType))
            {
                PrintTypeHierarchy(tree, child.ChildType, childDepth + 1, seen, output);
                // Removing the type after its subtree keeps only the current path in the set, so a
                // type that appears under two separate branches is expanded in both.
                seen.Remove(child.ChildType);
            }
        }
    }
}
