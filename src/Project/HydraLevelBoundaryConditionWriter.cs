/*
 * Converts hydraulic boundary conditions into Hydra rule text, grouped per sub-model.
 * WriteLevelBoundariesConditions groups conditions through GroupConditionBySubModel and writes a
 * sub-model header for each group. It then emits variable-level conditions as IF/SET/ENDIF blocks
 * and all other conditions as per-node IF ... THEN ( Z0 value ) lines. Both emitters split the run
 * window into time intervals with inherited helpers, drop intervals rejected by the data
 * prolongation limit, and express times as hours relative to the forecast time. The result also
 * reports whether any variable rule was produced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using FendaVia.Em2s;
using FendaVia.Influx.Hydra.Entities;
using FendaVia.Influx.Execution;
using FendaVia.Influx.Model.Hydraulic;
using FendaVia.Influx.Model.Hydraulic.Execution;

namespace FendaVia.Influx.Hydra.Project
{
    /// <summary>
    /// Level and variable boundaries conditions writer for Hydra.
    /// </summary>
    public class HydraLevelBoundaryConditionWriter : HydraBoundaryConditionWriterBase, IHydraLevelBoundaryConditionWriter
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="entityStore">Entity store.</param>
        public HydraLevelBoundaryConditionWriter(IExecutionEntityStore entityStore)
            : base(entityStore)
        {
        }

        /// <summary>
        /// Writes the level and variable boundaries conditions into its input format for Hydra.
        /// </summary>
        /// <param name="context">The boundaries conditions writer context.</param>
        /// <returns>Input content to be written into SEUIL.DAT file.</returns>
        public LevelBoundaryConditionWriteInputResult WriteLevelBoundariesConditions(BoundariesConditionsWriterContext context)
        {
            ValidationHelper.IsNotNull(context);

            LevelBoundaryConditionWriteInputResult result = new LevelBoundaryConditionWriteInputResult()
            {
                HasAtLeastOneVariable = false
            };

            StringBuilder builder = new StringBuilder();

            // Each condition lands in exactly one group. A condition whose sub-model cannot be
            // resolved aborts the whole write before any header is appended.
            IDictionary<string, IList<HydraulicModelElementBoundariesInput>> boundariesConditionsGroupBySubModel
                    = GroupConditionBySubModel(context.Conditions, context.ModelStructure);
            foreach (KeyValuePair<string, IList<HydraulicModelElementBoundariesInput>> item in boundariesConditionsGroupBySubModel)
            {
                AppendSubModel(builder, item.Key);

                // Within each sub-model, variable-level conditions are written before node
                // conditions. The split uses the Variable marker stored in the condition's Data,
                // compared case-insensitively.
                IEnumerable<HydraulicModelElementBoundariesInput> variables = item.Value.Where(c => c.HasLevelBoundaryConditionType());
                if (variables.Any())
                {
                    // Any sub-model that wrote variable rules sets the flag.
                    result.HasAtLeastOneVariable |= AppendVariablesBoundariesConditions(
                        builder, context.TimeOfForecast, context.StartTime, context.EndTime, variables);
                }

                IEnumerable<HydraulicModelElementBoundariesInput> inputs = item.Value.Where(c => !c.HasLevelBoundaryConditionType());
                // Non-variable conditions are bound to nodes and need the model structure to
                // resolve the node name and Hydra type.
                if (inputs.Any())
                {
                    AppendNodeBoundariesConditions(builder, context.TimeOfForecast, context.StartTime, context.EndTime,
                        context.ModelStructure, inputs);
                }
            }

            // InputContent concatenates all groups. With no conditions it is an empty string and
            // HasAtLeastOneVariable stays false.
            result.InputContent = builder.ToString();

            return result;
        }

        /// <summary>
        /// Groups the specified level boundary conditions by sub model.
        /// </summary>
        /// <param name="conditions">The condition inputs.</param>
        /// <param name="modelStructure">The model structure.</param>
        /// <returns>Dictionary of conditions grouped by sub model.</returns>
        /// <exception cref="InvalidOperationException">SubModel not found for level condition.</exception>
        internal IDictionary<string, IList<HydraulicModelElementBoundariesInput>> GroupConditionBySubModel(
            IList<HydraulicModelElementBoundariesInput> conditions, HydraulicModelStructure modelStructure)
        {
            ValidationHelper.IsNotNull(conditions);
            ValidationHelper.AllItemsAreNotNull(conditions);
            ValidationHelper.IsNotNull(modelStructure);

            Dictionary<string, IList<HydraulicModelElementBoundariesInput>> result = new Dictionary<string, IList<HydraulicModelElementBoundariesInput>>();

            foreach (HydraulicModelElementBoundariesInput condition in conditions)
            {
                // Variable conditions carry their sub-model in their own Data, set through
                // AddSubModel, because their ModelElementId is used as the SET target rather than
                // looked up as a node. Other conditions take the sub-model of their node in the
                // model structure.
                string subModel = condition.HasLevelBoundaryConditionType() ? condition.GetSubModel() : GetNode(modelStructure, condition.ModelElementId).GetSubModel();
                // An empty sub-model raises InvalidOperationException naming the element. An
                // example is a variable condition without HydraSubModel data.
                if (string.IsNullOrEmpty(subModel))
                {
                    throw new InvalidOperationException("SubModel not found for level condition " + condition.ModelElementId + ".");
                }

                // Keys are compared ordinally and case-sensitively, so sub-models that differ only
                // by case form separate groups.
                if (!result.ContainsKey(subModel))
                {
                    result.Add(subModel, new List<HydraulicModelElementBoundariesInput>());
                }
                result[subModel].Add(condition);
            }
            return result;
        }

        /// <summary>
        /// Appends level boundary conditions to the node to the specified builder.
        /// </summary>
        /// <param name="builder">Content builder.</param>
        /// <param name="timeOfForecast">Forecast time.</param>
        /// <param name="start">Condition start-time.</param>
        /// <param name="end">Condition end-time.</param>
        /// <param name="modelStructure">Network model structure.</param>
        /// <param name="conditions">Level boundary conditions to Nodes.</param>
        internal void AppendNodeBoundariesConditions(StringBuilder builder, DateTime timeOfForecast, DateTime start, DateTime end,
            HydraulicModelStructure modelStructure, IEnumerable<HydraulicModelElementBoundariesInput> conditions)
        {
            ValidationHelper.IsNotNull(modelStructure);
            ValidationHelper.IsNotNull(conditions);
            ValidationHelper.AllItemsAreNotNull(conditions);
            // Both bounds must be UTC, and end must not precede start. These checks run before
            // anything is appended to builder.
            ValidationHelper.IsUtcDateTime(start);
            ValidationHelper.IsUtcDateTime(end);
            ValidationHelper.IsGreaterOrEqualThan(end, start);

            foreach (HydraulicModelElementBoundariesInput condition in conditions)
            {
                DataProlongationLimit dataProlongationLimit = GetDataProlongationLimit(condition);

                Node node = GetNode(modelStructure, condition.ModelElementId);
                string nodeName = node.GetName();
                // A node without a Hydra type stops the write with an exception. Text already
                // appended for earlier nodes stays in builder but is not returned.
                HydraType? hydraType = node.GetHydraType();
                if (hydraType == null)
                {
                    throw new InvalidOperationException("Hydra type was not found for node " + nodeName + ".");
                }

                // The block header is the enum name of the type followed by the quoted node name,
                // for example <type> 'N1'.
                AppendNodeTypeAndName(builder, nodeName, hydraType.Value);

                // Intervals are built from the run bounds and the condition's own value
                // timestamps. Each interval that passes validation becomes one rule line.
                foreach (TimeInterval interval in GetAllTimeIntervals(start, end, condition.Values.Select(v => v.Time)))
                {
                    bool isValid = ApplyDataProlongationLimitAndValidateInterval(interval, timeOfForecast, start, end, dataProlongationLimit);
                    if (isValid)
                    {
                        // Start offsets are clamped to the run start; end offsets are not.
                        double intervalStartTimeOffset = GetStartTimeOffset(timeOfForecast, start, interval.Start);
                        double intervalEndTimeOffset = GetEndTimeOffset(timeOfForecast, interval.End);

                        double value = GetIntervalConditionValue(interval, condition);

                        // The run end decides whether the line gets an upper TIME bound.
                        AppendNodeTimeCondition(builder, end, interval.End, intervalStartTimeOffset, intervalEndTimeOffset, value);
                    }
                }
                // A blank line separates node blocks. It is written even after a node whose
                // intervals were all rejected.
                builder.AppendLine();
            }
        }

        internal bool AppendVariablesBoundariesConditions(StringBuilder builder, DateTime timeOfForecast, DateTime start, DateTime end, IEnumerable<HydraulicModelElementBoundariesInput> conditions)
        {
            ValidationHelper.IsNotNull(conditions);
            ValidationHelper.AllItemsAreNotNull(conditions);
            ValidationHelper.IsUtcDateTime(start);
            ValidationHelper.IsUtcDateTime(end);
            ValidationHelper.IsGreaterOrEqualThan(end, start);

            bool hasAtLeastOneVariable = false;
            // Rules are collected in a separate builder, so the caller's builder and the returned
            // flag change only when at least one interval passed validation.
            StringBuilder variableLevelBuilder = new StringBuilder();

            foreach (HydraulicModelElementBoundariesInput condition in conditions)
            {
                DataProlongationLimit dataProlongationLimit = GetDataProlongationLimit(condition);

                foreach (TimeInterval interval in GetAllTimeIntervals(start, end, condition.Values.Select(v => v.Time)))
                {
                    bool isValid = ApplyDataProlongationLimitAndValidateInterval(interval, timeOfForecast, start, end, dataProlongationLimit);
                    if (isValid)
                    {
                        double intervalStartTimeOffset = GetStartTimeOffset(timeOfForecast, start, interval.Start);
                        double intervalEndTimeOffset = GetEndTimeOffset(timeOfForecast, interval.End);

                        AppendVariableTimeCondition(variableLevelBuilder, end, interval.End, intervalStartTimeOffset, intervalEndTimeOffset);

                        // Assigns the interval value to the variable named by ModelElementId.
                        // Element Z_A with value 2.5 gives "    SET  Z_A = 2.500" in HydraCulture
                        // formatting.
                        variableLevelBuilder.AppendLine(string.Format(Consts.HydraCulture, "    SET  {0} = {1:0.000}", condition.ModelElementId,
                            GetIntervalConditionValue(interval, condition)));
                        variableLevelBuilder.AppendLine();

                        // Closing if for time value
                        variableLevelBuilder.AppendLine("ENDIF");
                        variableLevelBuilder.AppendLine();
                    }
                }
            }

            string variablesCondition = variableLevelBuilder.ToString();
            // Every kept interval writes an IF line, so this text is non-blank exactly when some
            // interval was kept.
            if (!string.IsNullOrWhiteSpace(variablesCondition))
            {
                builder.Append(variablesCondition);
                hasAtLeastOneVariable = true;
            }

            return hasAtLeastOneVariable;
        }

        internal void AppendVariableTimeCondition(StringBuilder variableLevelBuilder, DateTime runEndTime, DateTime intervalEndTime, double intervalStartTimeOffset, double intervalEndTimeOffset)
        {
            // The comparison is strict, so an interval ending exactly at the run end gets the
            // open-ended form without TIME LT.
            if (intervalEndTime < runEndTime)
            {
                variableLevelBuilder.AppendLine(string.Format(Consts.HydraCulture, "IF  ( TIME GT {0:0.000} ) AND ( TIME LT {1:0.000} ) THEN",
                            intervalStartTimeOffset, intervalEndTimeOffset));
            }
            else
            {
                variableLevelBuilder.AppendLine(string.Format(Consts.HydraCulture, "IF  ( TIME GT {0:0.000} ) THEN", intervalStartTimeOffset));
            }
        }

        internal double GetEndTimeOffset(DateTime timeOfForecast, DateTime intervalEnd)
        {
            // Hours from the forecast time to the interval end, negative before the forecast. With
            // forecast 12:00 and interval end 18:00, this is 6.0.
            return (intervalEnd - timeOfForecast).TotalHours;
        }

        internal double GetStartTimeOffset(DateTime timeOfForecast, DateTime start, DateTime intervalStart)
        {
            // With forecast 12:00 and run start 06:00, runStart is -6. An interval starting at
            // 03:00 gives -9 and is raised to -6, while one starting at 09:00 keeps -3.
            double runStart = (start - timeOfForecast).TotalHours;
            double intervalStartOffset = (intervalStart - timeOfForecast).TotalHours;
            if (intervalStartOffset < runStart)
            {
                intervalStartOffset = runStart;
            }

            return intervalStartOffset;
        }

        internal void AppendNodeTimeCondition(StringBuilder builder, DateTime runEndTime, DateTime intervalEndTime, double intervalStartTimeOffset, double intervalEndTimeOffset, double value)
        {
            if (intervalEndTime < runEndTime)
            {
                // With start offset 0, end offset 6 and value 1.25, this writes IF  ( TIME GT
                // 0.000 ) AND ( TIME LT 6.000 ) THEN ( Z0  1.250 ), using HydraCulture's decimal
                // separator.
                builder.AppendLine(string.Format(Consts.HydraCulture, "IF  ( TIME GT {0:0.000} ) AND ( TIME LT {1:0.000} ) THEN ( Z0  {2:0.000} )",
                            intervalStartTimeOffset, intervalEndTimeOffset, value));
            }
            else
            {
                // Used for the interval reaching the run end: the rule has only a lower TIME
                // bound.
                builder.AppendLine(string.Format(Consts.HydraCulture, "IF  ( TIME GT {0:0.000} ) THEN ( Z0  {1:0.000} )", intervalStartTimeOffset, value));
            }
        }

        internal void AppendNodeTypeAndName(StringBuilder builder, string nodeName, HydraType nodeType)
        {
            // Formatted with HydraCulture; the type is written by its enum member name.
            builder.AppendLine(string.Format(Consts.HydraCulture, "{0} '{1}'", nodeType.ToString(), nodeName));
        }
    }
}
