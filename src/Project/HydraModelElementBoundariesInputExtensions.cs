using System;
using FendaVia.Em2s;
using FendaVia.Influx.Model.Hydraulic.Execution;

namespace FendaVia.Influx.Hydra.Project
{
    /// <summary>
    /// Extensions related to <see cref="HydraulicModelElementBoundariesInput"/> in Hydra domain. 
    /// </summary>
    public static class HydraModelElementBoundariesInputExtensions
    {
        /// <summary>
        /// The marker value stored under LevelBoundaryConditionType, compared case-insensitively.
        /// </summary>
        public const string VariableLevelBoundaryConditionType = "Variable";
        public const string LevelBoundaryConditionType = "HydraLevelBoundaryConditionType";
        public const string LevelBoundaryConditionSubModel = "HydraSubModel";
        public const string BoundariesGroup = "BoundariesGroupName";

        /// <summary>
        /// Indicates if the condition is a variable level boundary.
        /// </summary>
        /// <param name="condition">Modal element boundaries input.</param>
        /// <returns>True if it is a variable level boundary, false otherwise.</returns>
        public static bool HasLevelBoundaryConditionType(this HydraulicModelElementBoundariesInput condition)
        {
            // The key must be present and its value must equal "Variable" in any case, otherwise
            // the condition counts as a node boundary.
            return condition.Data.ContainsKey(LevelBoundaryConditionType) &&
                VariableLevelBoundaryConditionType.Equals(condition.Data[LevelBoundaryConditionType],
                StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Adds Hydra variable level boundary data.
        /// </summary>
        /// <param name="condition">Model element boundaries input.</param>
        public static void AddLevelBoundaryConditionType(this HydraulicModelElementBoundariesInput condition)
        {
            // Adding is idempotent: an existing type entry is kept unchanged, even if it holds
            // another value.
            if (!condition.Data.ContainsKey(LevelBoundaryConditionType))
            {
                condition.Data.Add(LevelBoundaryConditionType, VariableLevelBoundaryConditionType);
            }
        }

        /// <summary>
        /// Gets Hydra sub model data.
        /// </summary>
        /// <param name="condition">Model element boundaries input.</param>
        /// <returns>The sub model.</returns>
        public static string GetSubModel(this HydraulicModelElementBoundariesInput condition)
        {
            // A missing key gives an empty string, which the level writer rejects as an unknown
            // sub-model.
            if (!condition.Data.ContainsKey(LevelBoundaryConditionSubModel))
            {
                return string.Empty;
            }
            return condition.Data[LevelBoundaryConditionSubModel];
        }

        /// <summary>
        /// Adds Hydra sub model data.
        /// </summary>
        /// <param name="condition">Model element boundaries input.</param>
        /// <param name="subModel">Hydra sub model.</param>
        public static void AddSubModel(this HydraulicModelElementBoundariesInput condition, string subModel)
        {
            ValidationHelper.IsNotNullOrWhiteSpace(subModel);

            // Unlike the group and type setters, a second sub-model is an error rather than being
            // ignored.
            if (condition.Data.ContainsKey(LevelBoundaryConditionSubModel))
            {
                throw new InvalidOperationException("Submodel has already been added for condition " + condition.ModelElementId + ".");
            }
            condition.Data.Add(LevelBoundaryConditionSubModel, subModel);
        }

        /// <summary>
        /// Gets the boundaries group data, that defines how groups of boundaries are handled.
        /// </summary>
        /// <param name="condition">Model element boundaries input.</param>
        /// <returns>The boundaries group data.</returns>
        public static string GetGroupName(this HydraulicModelElementBoundariesInput condition)
        {
            if (!condition.Data.ContainsKey(BoundariesGroup))
            {
                return string.Empty;
            }
            return condition.Data[BoundariesGroup];
        }

        /// <summary>
        /// Adds boundaries group data. Group names defines if boundaries conditions
        /// are relays or are additional. The goal is to be able to check that a boundary
        /// is not applied in both.
        /// </summary>
        /// <param name="condition">Model element boundaries input.</param>
        /// <param name="groupName">Boundaries group name.</param>
        public static void AddGroupName(this HydraulicModelElementBoundariesInput condition, string groupName)
        {
            ValidationHelper.IsNotNullOrWhiteSpace(groupName);
            // The first group name wins, and later calls are silently ignored.
            if (!condition.Data.ContainsKey(BoundariesGroup))
            {
                condition.Data.Add(BoundariesGroup, groupName);
            }
        }
    }
}
