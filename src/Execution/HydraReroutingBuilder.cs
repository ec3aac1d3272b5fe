/*
 * Turns the reroutings active at a run's start time into Hydra rerouting conditions, keeping only
 * those whose nodes exist in the hydraulic model. Node names are built as sub-model, the _HY_
 * marker, then node, and are looked up in the model structure. A missing source node, or a defined
 * but missing destination, is logged as a warning and that rerouting is skipped. Conditions are
 * yielded lazily, so the rerouting manager is only queried once the result is enumerated.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Logging;
using FendaVia.Influx.EquipmentConstraint;
using FendaVia.Influx.Model.Hydraulic;

namespace FendaVia.Influx.Hydra.Execution
{
    public class HydraReroutingBuilder : IHydraReroutingBuilder
    {
        /// <summary>
        /// Separator between the sub-model and node parts of a model node id; for example,
        /// sub-model S1 and node N3 give S1_HY_N3.
        /// </summary>
        private const string HyFlag = "_HY_";

        private readonly IReroutingManager reroutingManager;
        private readonly ILogger<HydraReroutingBuilder> logger;

        public HydraReroutingBuilder(
            IReroutingManager reroutingManager,
            ILogger<HydraReroutingBuilder> logger)
        {
            this.reroutingManager = reroutingManager;
            this.logger = logger;
        }

        public IEnumerable<HydraReroutingCondition> BuildReroutingInputs(HydraulicModel hydraulicModel, System.DateTime startTime)
        {
            var reroutings = reroutingManager.Get(startTime);

            // Filter out outdated reroutings
            var validReroutings = reroutings.Where(r => r.StartDate <= startTime && r.EndDate >= startTime);

            // Both date bounds are inclusive, so a rerouting whose EndDate equals startTime is
            // still applied.
            foreach (var rerouting in validReroutings)
            {
                var sourceNodeName = BuildNodeName(rerouting.ReroutedSubModel, rerouting.ReroutedNode);
                if (!NodeExists(hydraulicModel, sourceNodeName))
                {
                    logger.LogWarning("The Node {sourceName} does not exist in hydraulic model", sourceNodeName);
                    continue;
                }

                // The destination is only checked when both its sub-model and its node are
                // non-empty; otherwise the rerouting is yielded after the source check alone.
                if (DestinationIsDefined(rerouting))
                {
                    var destinationNodeName = BuildNodeName(rerouting.DestinationSubModel, rerouting.DestinationNode);
                    if (!NodeExists(hydraulicModel, destinationNodeName))
                    {
                        logger.LogWarning("The Node {destinationName} does not exist in hydraulic model", destinationNodeName);
                        continue;
                    }
                }

                yield return CreateReroutingCondition(rerouting);
            }
        }

        private static bool DestinationIsDefined(Influx.SpecializedRepositories.Rerouting rerouting)
        {
            return !string.IsNullOrEmpty(rerouting.DestinationSubModel) && !string.IsNullOrEmpty(rerouting.DestinationNode);
        }

        private static string BuildNodeName(string subModelName, string nodeName)
        {
            return $"{subModelName}{HyFlag}{nodeName}";
        }

        private static bool NodeExists(HydraulicModel hydraulicModel, string nodeId)
        {
            return hydraulicModel.ModelStructure.ContainsNode(nodeId);
        }

        /// <summary>
        /// Mode 1 values are divided by 100, so a stored 25 becomes 0.25; values for any other mode
        /// pass through unchanged.
        /// </summary>
        private static HydraReroutingCondition CreateReroutingCondition(Influx.SpecializedRepositories.Rerouting rerouting)
        {
            return new()
            { 
                ReroutedSubModel = rerouting.ReroutedSubModel,
                ReroutedNode = rerouting.ReroutedNode,
                DestinationSubModel = rerouting.DestinationSubModel,
                DestinationNode = rerouting.DestinationNode,
                Mode = rerouting.Mode,
                Value = rerouting.Mode == 1 ? rerouting.Value / 100 : rerouting.Value,
            };
        }
    }
}
