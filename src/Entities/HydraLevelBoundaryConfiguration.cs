/*
 * Extends the base level boundary with an optional time series prolongation limit and a node-type
 * check. During validation, the node ids of the level time series that exist in the model
 * structure are resolved to nodes. Each node must have Hydra type CLZT or RACC, otherwise an
 * Invalid error naming the node is added. When the time series collection or the model structure
 * is missing, only the base checks apply.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;
using FendaVia.Influx.Hydra.Project;
using FendaVia.Influx.Model.Hydraulic;
using static FendaVia.Em2s.DataContractConstants;

namespace FendaVia.Influx.Hydra.Entities
{
    /// <summary>
    /// Level boundary for the Hydra model.
    /// </summary>
    [DataContract(Namespace = InfluxHydraNamespace)]
    [LocalizableDisplayName(typeof(HydraResources), nameof(HydraResources.HydraLevelBoundaryConfiguration))]
    public class HydraLevelBoundaryConfiguration : LevelBoundaryConfiguration, IDataProlongationLimit
    {
        /// <summary>
        /// Gets or sets the time series prolongation limit.
        /// </summary>
        [DataMember]
        [ConfigurationPersistable]
        [LocalizableDisplayName(typeof(HydraResources), nameof(HydraResources.DataProlongationLimit))]
        public DataProlongationLimit? ProlongationLimit { get; set; }

        /// <inheritdoc />
        protected override void OnValidate(IConfigurationVersionObjectValidationContext context)
        {
            // The base validation runs before the early returns, so its errors are always
            // reported.
            base.OnValidate(context);

            var model = GetModel();

            // With no time series collection there are no node ids to check.
            if (this.LevelBoundaryConditionalTimeSeries?.TimeSeriesCollection == null)
            {
                return;
            }

            // Node ids cannot be resolved without a model structure.
            if (model.ModelStructure == null)
            {
                return;
            }

            // Null node ids and ids that are not in the structure are dropped rather than reported
            // here.
            var nodeIds = this.LevelBoundaryConditionalTimeSeries.TimeSeriesCollection
                .SelectNonNull(timeSeries => timeSeries.NodeId)
                .Where(nodeId => model.ModelStructure.ContainsNode(nodeId));

            var nodes = model.ModelStructure.GetNodes(nodeIds.ToArray());

            foreach (var node in nodes)
            {
                // A node with no Hydra type is checked as the enum's default value. Unlike flow
                // boundaries, HY and CLQT nodes are rejected here.
                switch (node.GetHydraType().GetValueOrDefault())
                {
                    case HydraType.CLZT:
                    case HydraType.RACC:
                        break;
                    default:
                        // One error per node; the loop continues, so every wrong node is listed.
                        var message = string.Format(HydraResources.LevelBoundaryConditionWithWrongNodeTypeError, node.Id);
                        context.AddError(new ObjectValidationError(ObjectValidationErrorType.Invalid, message));
                        break;
                }
            }
        }
    }
}
