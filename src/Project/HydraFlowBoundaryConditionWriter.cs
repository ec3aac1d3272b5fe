/*
 * Turns flow boundary conditions into text. Each condition is matched to its model node, its
 * values are filtered to the run window, and each kept value is written with its timestamp under a
 * line holding the quoted node name.
 */
using System.Text;
using FendaVia.Em2s;
using FendaVia.Influx.Execution;
using FendaVia.Influx.Model.Hydraulic.Execution;
using FendaVia.Influx.TimeSeries;

namespace FendaVia.Influx.Hydra.Project;

public class HydraFlowBoundaryConditionWriter : HydraBoundaryConditionWriterBase, IHydraFlowBoundaryConditionWriter
{
    public HydraFlowBoundaryConditionWriter(IExecutionEntityStore entityStore) : base(entityStore)
    {
    }

    public string WriteFlowBoundariesConditions(BoundariesConditionsWriterContext context)
    {
        context.IsNotNull();

        StringBuilder sb = new StringBuilder();
        foreach (var condition in context.Conditions)
        {
            // The node is resolved before filtering, so an unknown element id throws even when the
            // condition has no values in the window.
            var node = GetNode(context.ModelStructure, condition.ModelElementId);
            // The window is half-open: a value stamped exactly at EndTime is left out. The values
            // are written as given, with no deduplication or gap markers.
            var values = condition.Values.Where(v => 
                v.Time >= context.StartTime && v.Time < context.EndTime);
            if (values.Any())
            {
                sb.AppendLine("'{0}'", node.GetName());
                foreach (TimeValue<double> value in values)
                {
                    sb.AppendFormat(Consts.HydraCulture, "{0};{1:0.000}",
                        value.Time.ToString(Consts.DateTimeFormat, Consts.HydraCulture),
                        value.Value).AppendLine();
                }
            }
        }

        return sb.ToString();
    }
}
