/*
 * Builds a Hydra section of the navigation hierarchy. It makes one top node, with one child per
 * stored Hydra model, and each model node gets five category nodes listing that model's branches,
 * pumps, storage tanks, weirs and valves. The top node is attached under the standard models node
 * only when at least one model exists.
 */
using System.Linq;
using FendaVia.Em2s;
using FendaVia.Em2s.Execution;
using FendaVia.Influx.Hierarchies;
using FendaVia.Influx.Hydra.Entities;
using FendaVia.Influx.Model.Hydraulic;

namespace FendaVia.Influx.Hydra.Execution
{
    public class HydraHierarchyBuilder : IHierarchyBuilderExtender
    {
        private readonly IEntityStore store;

        public HydraHierarchyBuilder(IEntityStore store)
        {
            this.store = store;
        }

        public void Extend(Hierarchy hierarchy)
        {
            Em2s.ValidationHelper.IsNotNull(hierarchy);

            var hydraNode = new HierarchyNode(LocalizableString.FromString(HydraResources.LabelHydra));

            // These are fetched once, outside the loop, and each model then filters these lists
            // instead of querying the store again.
            var hydraModels = this.store.GetEntities<HydraModel>();
            var hydraBranches = this.store.GetEntities<HydraBranch>();
            var hydraEquipment = this.store.GetEntities<ModelEquipment>();
            foreach (var model in hydraModels)
            {
                var modelNode = new EntityHierarchyNode(model);

                // Only entities whose ModelId matches this model's Id are kept. Equipment is
                // further split by runtime type, so an item that is none of the four types appears
                // in no category.
                var branches = hydraBranches.Where(e => e.ModelId == model.Id);
                var equipment = hydraEquipment.Where(e => e.ModelId == model.Id);
                var equipmentNodes = new[]
                {
                    new HierarchyNode(LocalizableString.FromResource(() => HydraResources.LabelBranch), branches),
                    new HierarchyNode(LocalizableString.FromResource(() => HydraResources.LabelPump), equipment.OfType<HydraPump>()),
                    new HierarchyNode(LocalizableString.FromResource(() => HydraResources.LabelStorageTank), equipment.OfType<HydraStorageTank>()),
                    new HierarchyNode(LocalizableString.FromResource(() => HydraResources.LabelWeir), equipment.OfType<HydraWeir>()),
                    new HierarchyNode(LocalizableString.FromResource(() => HydraResources.LabelValve), equipment.OfType<HydraValve>())
                };

                modelNode.AddChildren(equipmentNodes);
                hydraNode.AddChild(modelNode);
            }

            if (hydraNode.HasChildren)
            {
                hierarchy.Find(StandardNodes.ModelsNodeId).AddChild(hydraNode);
            }
        }
    }
}
