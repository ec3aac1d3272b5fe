using System.Diagnostics.CodeAnalysis;
using System.IO;
using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;
using FendaVia.Influx.Execution;
using FendaVia.Influx.Hydra.Execution;
using FendaVia.Influx.Hydra.Project;

namespace FendaVia.Influx.Hydra.Project
{
    /// <summary>
    /// Implements converter interface to write hydra flow boundaries data as model inputs for s simulation.
    /// The options to write can be forced with <see cref="HydraRunOptions"/>.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class HydraFlowBoundaryConditionInputWriterMagesV1 : IHydraFlowBoundaryConditionInputWriterMagesV1
    {
        private readonly IHydraFlowBoundaryConditionWriterMagesV1 flowBoundaryConditionWriterMagesV1;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="flowBoundaryConditionConverter">Service to convert hydra flow boundaries data into the correct format.</param>
        public HydraFlowBoundaryConditionInputWriterMagesV1(IHydraFlowBoundaryConditionWriterMagesV1 flowBoundaryConditionConverter)
        {
            this.flowBoundaryConditionWriterMagesV1 = flowBoundaryConditionConverter;
        }


        /// <summary>
        /// Writes flow boundary conditions to meds file.
        /// </summary>
        /// <param name="context">Context object, with data to use when writing inputs.</param>
        public void WriteFlowBoundariesConditionsInput(HydraInputWriterContext context)
        {
            // The file is overwritten on each run. Note that the summary says "meds" while the
            // actual file name is "mesd.txt".
            using (StreamWriter medsFile = new StreamWriter(Path.Combine(context.ModelExecution.RunDirectory, Consts.FlowBoundariesConditionsFileNameMagesV1), false))
            {

               
                // Boundaries conditions
                BoundariesConditionsWriterContext boundariesConditionsWriterContext = new BoundariesConditionsWriterContext(context.RunStartInfo, context.Model);
                // Only the flow boundaries from the context are written here, and level boundaries
                // are handled by another writer.
                boundariesConditionsWriterContext.Conditions.AddRange(context.FlowBoundaries);

                medsFile.Write(this.flowBoundaryConditionWriterMagesV1.WriteFlowBoundariesConditions(boundariesConditionsWriterContext));
            }
        }
    }
}
