using System;
using System.Linq;
using System.Text;
using FendaVia.Em2s;
using FendaVia.Influx.Hydra.Entities;
using FendaVia.Influx.Model.Hydraulic.Execution;
using FendaVia.Influx.TimeSeries;
using FendaVia.Influx.Execution;
using FendaVia.Influx.Model.Hydraulic;

namespace FendaVia.Influx.Hydra.Project
{
    /// <summary>
    /// Converter of flow boundaries data for Hydra V1.
    /// </summary>
    public class HydraFlowBoundaryConditionWriterMagesV1 : HydraBoundaryConditionWriterBase, IHydraFlowBoundaryConditionWriterMagesV1
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public HydraFlowBoundaryConditionWriterMagesV1(IExecutionEntityStore entityStore) : base(entityStore)
        {
        }

        /// <summary>
        /// Writes the model flow boundaries conditions into its input format for MAGES Run.
        /// Calculation must contain model information. 
        /// </summary>
        /// <param name="context">The boundaries conditions writer context.</param>
        /// <returns>Input content to be written into mesd.txt file.</returns>
        public string WriteFlowBoundariesConditions(BoundariesConditionsWriterContext context)
        {
            ValidationHelper.IsNotNull(context);

            StringBuilder builder = new StringBuilder();

            foreach (var condition in context.Conditions)
            {
                Node node = GetNode(context.ModelStructure, condition.ModelElementId);
                // Values are filtered inclusively to the run window. A condition with no values in
                // the window writes neither a name nor rows.
                var datesValues = condition.Values.Where(v => v.Time >= context.StartTime && v.Time <= context.EndTime);
                if (datesValues.Any())
                {

                    // The node name is quoted and followed by one row per value.
                    builder.AppendLine("'{0}'", node.GetName());

                    foreach (var row in datesValues)
                    {
                        // Each row holds two right-aligned 10-character columns, the hour offset
                        // from the forecast time and the value. For example, 3 hours before the
                        // forecast with value 1.5 gives "    -3.000     1.500".
                        var diff = (row.Time - context.TimeOfForecast).TotalHours;
                        builder.AppendLine
                            (
                        "{0}{1}",
                        diff.ToString("0.000", Consts.HydraCulture).PadLeft(10),
                        row.Value.ToString("0.000", Consts.HydraCulture).PadLeft(10)
                            );
                    }
                }
            }
            return builder.ToString();
        }
    }
}
