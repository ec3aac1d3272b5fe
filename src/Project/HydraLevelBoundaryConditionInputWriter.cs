/*
 * Writes the level boundary-condition input into the run directory. It builds a writer context
 * from the run start info, model and level boundaries, and saves the text from the injected level
 * writer to the configured file. The writer's variable flag is copied back onto the caller's
 * context.
 */
using System.Diagnostics.CodeAnalysis;
using FendaVia.Em2s;

namespace FendaVia.Influx.Hydra.Project
{
    [ExcludeFromCodeCoverage]
    public class HydraLevelBoundaryConditionInputWriter : IHydraLevelBoundaryConditionInputWriter
    {
        private readonly IHydraLevelBoundaryConditionWriter boundaryConditionWriter;

        public HydraLevelBoundaryConditionInputWriter(IHydraLevelBoundaryConditionWriter boundaryConditionWriter)
        {
            this.boundaryConditionWriter = boundaryConditionWriter;
        }

        public void WriteLevelBoundariesConditionsInput(HydraInputWriterContext context)
        {
            using (StreamWriter fs =
                   new StreamWriter(
                       Path.Combine(context.ModelExecution.RunDirectory, Consts.LevelBoundariesConditionsFileName),
                       false))
            {
                var conditionContext = new BoundariesConditionsWriterContext(context.RunStartInfo, context.Model);
                conditionContext.Conditions.AddRange(context.LevelBoundaries);

                LevelBoundaryConditionWriteInputResult result =
                    boundaryConditionWriter.WriteLevelBoundariesConditions(conditionContext);

                // Set before the text is written, so callers see whether any level boundary has a
                // variable value, as reported by the writer.
                context.HasAtLeastOneVariableLevelBoundaryConditionValue = result.HasAtLeastOneVariable;
                fs.Write(result.InputContent);
            }
        }
    }
}
