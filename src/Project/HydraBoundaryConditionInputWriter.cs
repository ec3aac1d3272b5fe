/*
 * Writes the run's boundary-conditions file into the run directory, using a context built from the
 * run start info and model plus the specific boundaries, with the text produced by the injected
 * writer.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO;
using FendaVia.Em2s;

namespace FendaVia.Influx.Hydra.Project
{
    /// <inheritdoc />
    public class HydraBoundaryConditionInputWriter : IHydraBoundaryConditionInputWriter
    {
        private readonly IHydraBoundaryConditionWriter boundaryConditionWriter;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="boundaryConditionWriter">Class reponsable to write the model boundary conditions</param>
        public HydraBoundaryConditionInputWriter(IHydraBoundaryConditionWriter boundaryConditionWriter)
        {
            this.boundaryConditionWriter = boundaryConditionWriter;
        }

        /// <inheritdoc />
        [ExcludeFromCodeCoverage]
        public void WriteBoundaryConditionsInput(HydraInputWriterContext context)
        {
            // Passing false makes any existing file be overwritten rather than appended to, and
            // the using declaration closes the file when the method returns.
            using var streamWriter =
                new StreamWriter(Path.Combine(context.ModelExecution.RunDirectory,
                        Consts.BoundaryConditionsFileName), false);
            var boundariesConditionsWriterContext =
                new BoundariesConditionsWriterContext(context.RunStartInfo, context.Model);
            // The new context starts with an empty condition list, so the specific boundaries are
            // the only conditions the writer receives.
            boundariesConditionsWriterContext.Conditions.AddRange(context.SpecificBoundaries);

            streamWriter.Write(boundaryConditionWriter.WriteBoundaryConditions(boundariesConditionsWriterContext));
        }
    }
}
