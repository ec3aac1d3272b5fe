/*
 * Checks what the module hands the host's screens: the printed system hierarchy, the form metadata
 * per entity type and the configurator tree. Each test starts its own host, fills its entity store
 * where needed and compares the built structure, or its printed text, with fixed expectations.
 */
using FendaVia.Em2s;
using FendaVia.Influx.Hierarchies;
using FendaVia.Influx.Hydra.Entities;
using FendaVia.Influx.Model.Hydraulic;
using Hydra.Example;
using Lordetro.Em2s.Configuration.Services;
using Lordetro.Em2s.Configuration.Services.ConfigurationTree;
using Xunit;

namespace FendaVia.Influx.Hydra.Tests;

/// <summary>What the module gives the host's screens: the system hierarchy, the forms and the configurator tree.</summary>
public class HierarchyTests
{
    /// <summary>
    /// Entities are stored in a mixed order to show that the kind groups under each model keep a
    /// fixed order (branch, pump, storage tank, weir, valve), while entities inside one group keep
    /// store order, as V2 before V1 shows.
    /// </summary>
    [Fact]
    public void HierarchyPutsEachModelUnderModelsWithItsBranchesAndEquipmentGroupedByKind()
    {
        using var host = ExampleHost.Start();
        var a = new HydraModel { Name = "A" };
        var b = new HydraModel { Name = "B" };
        host.EntityStore.AddRange(new EntityBase[]
        {
            a,
            new HydraValve { Name = "V2", ModelId = a.Id },
            new HydraPump { Name = "P1", ModelId = a.Id },
            new HydraBranch { Name = "BR1", ModelId = a.Id },
            new HydraValve { Name = "V1", ModelId = a.Id },
            new HydraStorageTank { Name = "T1", ModelId = a.Id },
            new HydraWeir { Name = "W1", ModelId = a.Id },
            b,
            new HydraPump { Name = "P2", ModelId = b.Id },
            new HydraPump { Name = "Orphan", ModelId = Guid.NewGuid() },
        });
        // The pump whose ModelId matches no stored model appears nowhere in the printed text.
        var output = new StringWriter();

        ConfiguratorCommand.PrintHierarchy(host, output);

        // Group labels are printed with their format placeholders unfilled, and a group with no
        // entity is marked (none), as every group of B except the pump group shows.
        Assert.Equal(
            """
            Hierarchy "System":
              System
                Models
                  Id : {0}, Name : {1}
                    A [HydraModel]
                      Hydraulic branch id {0} : {1}
                        BR1 [HydraBranch]
                      Pump id {0} : {1}
                        P1 [HydraPump]
                      Storage tank id {0} : {1}
                        T1 [HydraStorageTank]
                      Weir id {0} : {1}
                        W1 [HydraWeir]
                      Valve id {0} : {1}
                        V2 [HydraValve]
                        V1 [HydraValve]
                    B [HydraModel]
                      Hydraulic branch id {0} : {1} (none)
                      Pump id {0} : {1}
                        P2 [HydraPump]
                      Storage tank id {0} : {1} (none)
                      Weir id {0} : {1} (none)
                      Valve id {0} : {1} (none)

            """.ReplaceLineEndings(),
            output.ToString().ReplaceLineEndings());
    }

    /// <summary>
    /// A hydra entity is placed only under its model, so a pump pointing to an unknown model leaves
    /// the Models node without children.
    /// </summary>
    [Fact]
    public void NoHydraNodeWithoutAModel()
    {
        using var host = ExampleHost.Start();
        host.EntityStore.Add(new HydraPump { Name = "P", ModelId = Guid.NewGuid() });

        Assert.False(host.BuildHierarchy().Find(StandardNodes.ModelsNodeId).HasChildren);
    }

    [Fact]
    public void FormBuilderDeclaresTheGroupsAndShownFieldsOfTheHydraEntities()
    {
        using var host = ExampleHost.Start();

        var forms = host.BuildFormMetadata().Types;

        // HydraModel's groups are, in order, global settings, results and an untitled third group
        // that holds computed series; ModelFolder is the fourth field of the first group.
        var model = forms[typeof(HydraModel)];
        Assert.True(model.IsDropDownList);
        Assert.Equal(new[] { HydraResources.GlobalSettings, HydraResources.Results, null }, model.Groups.Select(g => g.Title));
        Assert.True(model.Groups[2].IsComputedSeries);
        Assert.Equal(nameof(HydraModel.ModelFolder), model.Groups[0].Fields[3]);
        var level = forms[typeof(HydraLevelBoundaryConfiguration)];
        // Every group of the level boundary form starts collapsed.
        Assert.All(level.Groups, g => Assert.False(g.IsExpanded));
        // The storage tank initial condition form shows only these two fields, in this order.
        Assert.Equal(new[] { nameof(HydraStorageTankLevelInitialCondition.Name), nameof(HydraStorageTankLevelInitialCondition.LevelInput) }, forms[typeof(HydraStorageTankLevelInitialCondition)].Fields);
        Assert.Equal(AllFieldsBehavior.AutoShow, forms[typeof(HydraStorageTankLevelInitialConditionLevelInput)].AllFieldsBehavior);
        // The count pins how many entity types the form builder declares, so adding a form type
        // changes it.
        Assert.Equal(14, forms.Count);
    }

    [Fact]
    public void TreeBuilderPutsTheHydraContainerUnderModelsWithAFolderPerChildType()
    {
        using var host = ExampleHost.Start();

        var tree = host.BuildConfigurationTree();

        // The Models node holds a single child: one hierarchical container for HydraModel.
        var container = Assert.IsType<EntityContainerNode>(Assert.Single(tree.GetModelsNode().Children));
        Assert.Equal(typeof(HydraModel), container.EntityType);
        Assert.True(container.HierarchicalMode);
        Assert.Equal(HydraResources.LabelHydraModel, container.Name);
        var folders = tree.Hierarchies[typeof(HydraModel)].Children;
        // Seventeen child-type folders sit under a model; the one for control rule groups is named
        // by FolderRealTimeControl.
        Assert.Equal(17, folders.Count);
        Assert.Equal(HydraResources.FolderRealTimeControl, folders.Single(f => f.ChildType == typeof(ModelControlRuleGroup)).FolderName.ToString());
        // Inside a control rule group the rules sit directly, with a null folder name instead of a
        // folder.
        var rules = Assert.Single(tree.Hierarchies[typeof(ModelControlRuleGroup)].Children);
        Assert.Equal((typeof(ModelControlRuleBase), null), (rules.ChildType, rules.FolderName));
    }
}
