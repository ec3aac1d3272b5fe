/*
 * Writes the flow boundary-condition input into the run directory. A writer context is built from
 * the run start info and model, the flow boundaries are copied into it, and the text produced by
 * the injected flow writer is saved to the configured file name.
 */
using System.Diagnostics.CodeAnalysis;
using FendaVia.Em2s;

namespace FendaVia.Influx.Hydra.Project
{
    [ExcludeFromCodeCoverage]
    public class HydraFlowBoundaryConditionInputWriter : IHydraFlowBoundaryConditionInputWriter
    {
        private readonly IHydraFlowBoundaryConditionWriter flowBoundaryConditionWriter;

        public HydraFlowBoundaryConditionInputWriter(IHydraFlowBoundaryConditionWriter flowBoundaryConditionConverter)
        {
            this.flowBoundaryConditionWriter = flowBoundaryConditionConverter;
        }

        public void WriteFlowBoundariesConditionsInput(HydraInputWriterContext context)
        {
            // Opened with append set to false, so any earlier file of that name in the run
            // directory is replaced.
            using (StreamWriter fs =
                   new StreamWriter(
                       Path.Combine(context.ModelExecution.RunDirectory, Consts.FlowBoundariesConditionsFileName),
                       false))
            {
                var conditionContext = new BoundariesConditionsWriterContext(context.RunStartInfo, context.Model);
                conditionContext.Conditions.AddRange(context.FlowBoundaries);

                fs.Write(flowBoundaryConditionWriter.WriteFlowBoundariesConditions(conditionContext));
            }
        }
    }
}
