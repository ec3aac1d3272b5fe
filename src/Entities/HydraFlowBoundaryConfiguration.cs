/*
 * Adds a node-type check to the base flow boundary validation. Node ids come from Mapping when it
 * has entries, otherwise from the conditional time series, and ids unknown to the model structure
 * are dropped. Each remaining node must have Hydra type RACC, HY or CLQT. Any other node gets one
 * Invalid error carrying its id.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using FendaVia.Em2s;
using FendaVia.Influx.Hydra.Project;
using FendaVia.Influx.Model.Hydraulic;
using static FendaVia.Em2s.DataContractConstants;

namespace FendaVia.Influx.Hydra.Entities
{
    /// <summary>
    /// Flow boundary for the Hydra model.
    /// </summary>
    [DataContract(Namespace = InfluxHydraNamespace)]
    [LocalizableDisplayName(typeof(HydraResources), nameof(HydraResources.HydraFlowBoundaryConfiguration))]
    public class HydraFlowBoundaryConfiguration : FlowBoundaryConfiguration
    {
        /// <inheritdoc />
        protected override void OnValidate(IConfigurationVersionObjectValidationContext context)
        {
            // The base checks run first, so their errors are kept even when this method returns
            // early.
            base.OnValidate(context);

            var model = GetModel();

            // Without a model structure no node can be resolved, so only the base checks apply.
            if (model.ModelStructure == null)
            {
                return;
            }

            // If neither source yields ids, this empty default leaves no node to check.
            IEnumerable<string> nodeIds = new List<string>();

            // Mapping takes precedence. When it has at least one entry, the time series node ids
            // are not checked at all.
            if (this.Mapping?.Count > 0)
            {
                // Null node ids and ids absent from the structure are filtered out, so GetNodes
                // only receives ids that exist.
                nodeIds = this.Mapping.SelectNonNull(mapping => mapping.NodeId)
                    .Where(nodeId => model.ModelStructure.ContainsNode(nodeId));
            }
            else if (this.FlowBoundaryConditionalTimeSeries?.TimeSeriesCollection != null)
            {
                nodeIds = this.FlowBoundaryConditionalTimeSeries.TimeSeriesCollection
                    .SelectNonNull(timeSeries => timeSeries.NodeId)
                    .Where(nodeId => model.ModelStructure.ContainsNode(nodeId));
            }

            var nodes = model.ModelStructure.GetNodes(nodeIds.ToArray());

            foreach (var node in nodes)
            {
                // A node without a Hydra type is checked as the enum's default value.
                switch (node.GetHydraType().GetValueOrDefault())
                {
                    case HydraType.RACC:
                    case HydraType.HY:
                    case HydraType.CLQT:
                        break;
                    default:
                        // One error is added per offending node, and validation continues with the
                        // next node.
                        var message = string.Format(HydraResources.FlowBoundaryConditionWithWrongNodeTypeError, node.Id);
                        context.AddError(new ObjectValidationError(ObjectValidationErrorType.Invalid, message));
                        break;
                }
            }
        }
    }
}
