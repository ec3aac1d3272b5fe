/*
 * Writes the run's rerouting conditions to a file in the run's working directory. The text comes
 * from the injected rerouting writer, and this class handles only the path, the file stream and
 * trace messages.
 */
using FendaVia.Em2s;
using FendaVia.Influx.Hydra.Execution;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;

namespace FendaVia.Influx.Hydra.Project
{
    public class HydraReroutingInputWriter : IHydraReroutingInputWriter
    {
        private readonly IHydraReroutingWriter writer;

        protected TraceSource Trace { get; } = Consts.CreateTraceSource();

        public HydraReroutingInputWriter(IHydraReroutingWriter reroutingWriter)
        {
            this.writer = reroutingWriter;
        }

        [ExcludeFromCodeCoverage]
        public void WriteInputs(HydraInputWriterContext context)
        {
            // Only context, ModelExecution and RunStartInfo are checked here. The rerouting list
            // is validated inside the injected writer.
            ValidationHelper.IsNotNull(context, nameof(context));
            ValidationHelper.IsNotNull(context.ModelExecution, nameof(context.ModelExecution));
            ValidationHelper.IsNotNull(context.RunStartInfo, nameof(context.RunStartInfo));

            // The path nests two levels: RunDirectory, then the working directory name, then the
            // rerouting file name.
            string reroutingFile = Path.Combine(Path.Combine(context.ModelExecution.RunDirectory, ExecutionConsts.WorkingDirectoryName), Consts.ReroutingFilename);
            Trace.TraceInformation("Generating rerouting file '" + reroutingFile + "'...");
            // With append set to false an existing file is overwritten, so each call leaves only
            // this run's conditions in the file.
            using (var reroutingFileWriter = new StreamWriter(reroutingFile, append: false))
            {
                // The whole text is built in memory first, then written in one call.
                reroutingFileWriter.Write(this.writer.Write(context.Reroutings));
            }
            Trace.TraceInformation("Rerouting file generated at '" + reroutingFile + "'");
        }
    }
}
