/*
 * Adds a HydraModel container node under the configuration tree's models node, then declares which
 * entity types may sit beneath it. Configure works in order: it fetches the models node, builds
 * the container node, and adds the container with the models node's Id as its parent. It then
 * declares two hierarchies. In the first, ModelControlRuleBase entries go under
 * ModelControlRuleGroup. In the second, HydraModel gets one localized folder per child type:
 * results time series, branches, equipment, boundary and initial conditions, control-rule groups
 * and run configurations.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using Lordetro.Em2s.Configuration.Services;
using Lordetro.Em2s.Configuration.Services.ConfigurationTree;
using FendaVia.Em2s;
using FendaVia.Influx.Configuration;
using FendaVia.Influx.Hydra.Entities;
using FendaVia.Influx.Model.Hydraulic;
using FendaVia.Em2s.TimeSeries;

namespace FendaVia.Influx.Hydra
{
    /// <summary>
    /// Builder de l'arbre de configuration du module <see cref="HydraModule"/>.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class HydraConfigurationTreeBuilder : IConfigurationTreeServiceBuilder
    {
        /// <inheritdoc/>
        public void Configure(IConfigurationTreeService treeService)
        {
            ValidationHelper.IsNotNull(treeService);

            // The models node is fetched first because its Id becomes the parent of the HydraModel
            // container added below.
            var dataNode = treeService.GetModelsNode();

            // The display name is passed as a resource expression, so it can be resolved as a
            // localizable string. The Name is the resource text itself, read at the time Configure
            // runs.
            var hydraModel = EntityContainerNode.Create<HydraModel>()
                                                .WithEntityType(typeof(HydraModel))
                                                .WithHierarchicalMode(true)
                                                .WithDisplayName(LocalizableString.FromResource(() => HydraResources.LabelHydraModel))
                                                .WithName(HydraResources.LabelHydraModel)
                                                .Build();

            // Adding the node needs the built container from above and an existing parent node.
            // Without the models node, the container has nowhere to attach.
            treeService.AddNode(hydraModel, dataNode.Id);

            // ModelControlRuleBase entries go beneath ModelControlRuleGroup. The same group type
            // is later registered as a folder under HydraModel, so rules appear below the model
            // through their group.
            treeService.HierarchyForType<ModelControlRuleGroup>()
                       .AddChildInHierarchy<ModelControlRuleBase>();

            // Each folder label is looked up by resource type plus nameof, so renaming a resource
            // property fails at compile time rather than at lookup. Standard rain
            // (RainBoundaryConfiguration) and Hydra-specific rain (HydraRainBoundaryConfiguration)
            // get separate folders. HydraulicModelMapViewConfiguration entries are filed under the
            // FolderResults label, while TimeSeriesBase entries use the ResultsTimeSeries label.
            treeService.HierarchyForType<HydraModel>()
                       .AddChildInHierarchyAsFolder<TimeSeriesBase>(LocalizableString.FromResource(typeof(HydraResources), nameof(HydraResources.ResultsTimeSeries)))
                       .AddChildInHierarchyAsFolder<HydraBranch>(LocalizableString.FromResource(typeof(HydraResources), nameof(HydraResources.FolderBranchs)))
                       .AddChildInHierarchyAsFolder<HydraulicModelMapViewConfiguration>(LocalizableString.FromResource(typeof(HydraResources), nameof(HydraResources.FolderResults)))
                       .AddChildInHierarchyAsFolder<HydraPump>(LocalizableString.FromResource(typeof(HydraResources), nameof(HydraResources.FolderEquipmentPumps)))
                       .AddChildInHierarchyAsFolder<HydraValve>(LocalizableString.FromResource(typeof(HydraResources), nameof(HydraResources.FolderEquipmentValves)))
                       .AddChildInHierarchyAsFolder<HydraWeir>(LocalizableString.FromResource(typeof(HydraResources), nameof(HydraResources.FolderEquipmentWeirs)))
                       .AddChildInHierarchyAsFolder<HydraStorageTank>(LocalizableString.FromResource(typeof(HydraResources), nameof(HydraResources.FolderEquipmentStorageTanks)))
                       .AddChildInHierarchyAsFolder<HydraStorageTankLevelInitialConditions>(LocalizableString.FromResource(typeof(HydraResources), nameof(HydraResources.FolderInitialConditions)))
                       .AddChildInHierarchyAsFolder<RainBoundaryConfiguration>(LocalizableString.FromResource(typeof(HydraResources), nameof(HydraResources.FolderStandardsRainfall)))
                       .AddChildInHierarchyAsFolder<HydraRainBoundaryConfiguration>(LocalizableString.FromResource(typeof(HydraResources), nameof(HydraResources.FolderSpecificsRainfall)))
                       .AddChildInHierarchyAsFolder<HydraFlowBoundaryConfiguration>(LocalizableString.FromResource(typeof(HydraResources), nameof(HydraResources.FolderFlowRates)))
                       .AddChildInHierarchyAsFolder<HydraLevelBoundaryConfiguration>(LocalizableString.FromResource(typeof(HydraResources), nameof(HydraResources.FolderLevel)))
                       .AddChildInHierarchyAsFolder<DryWeatherInflowConfiguration>(LocalizableString.FromResource(typeof(HydraResources), nameof(HydraResources.FolderDryWeather)))
                       .AddChildInHierarchyAsFolder<EquipmentConstraints>(LocalizableString.FromResource(typeof(HydraResources), nameof(HydraResources.FolderEquipmentConstraints)))
                       .AddChildInHierarchyAsFolder<HydraVariableBoundaryConfiguration>(LocalizableString.FromResource(typeof(HydraResources), nameof(HydraResources.FolderSpecificsHydra)))
                       .AddChildInHierarchyAsFolder<ModelControlRuleGroup>(LocalizableString.FromResource(typeof(HydraResources), nameof(HydraResources.FolderRealTimeControl)))
                       .AddChildInHierarchyAsFolder<HydraRunConfiguration>(LocalizableString.FromResource(typeof(HydraResources), nameof(HydraResources.FolderExecutionsConfigurations)));
        }
    }
}
