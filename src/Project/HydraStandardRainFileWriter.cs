/*
 * Writes one standard rain file for a given sub-model into the run's working directory, delegating
 * the text content to the injected standard rain writer.
 */
using FendaVia.Em2s;
using FendaVia.Influx.Hydra.Execution;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;

namespace FendaVia.Influx.Hydra.Project
{
    public class HydraStandardRainFileWriter : IHydraStandardRainFileWriter
    {
        protected TraceSource Trace { get; } = Consts.CreateTraceSource();

        private readonly IHydraStandardRainWriter hydraStandardRainWriter;

        public HydraStandardRainFileWriter(IHydraStandardRainWriter hydraStandardRainWriter)
        {
            this.hydraStandardRainWriter = hydraStandardRainWriter;
        }


        /// <summary>
        /// Each call covers the catchment contexts of one sub-model, as grouped by the standard
        /// rain input writer.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public void Write(
            HydraModelExecution modelExecution, 
            string submodelName,
            List<HydraStandardRainWriterContext> contexts)
        {
            // The file name is filled from both the scenario name and the sub-model name, so each
            // sub-model gets its own file.
            string rainDataFilename = string.Format(Consts.RainStandardFilenamePattern, modelExecution.GetScenarioName(), submodelName);
            string rainDataFile = GetRunFilePath(modelExecution, rainDataFilename);
            Trace.TraceInformation("Generating standard rain file '" + rainDataFilename + "'...");
            // Overwrites an existing file of the same name rather than appending to it.
            using (var standardRainFileWriter = new StreamWriter(rainDataFile, append: false))
            {
                hydraStandardRainWriter.Write(standardRainFileWriter, contexts);
            }
            Trace.TraceInformation("Standard Rain file generated at '" + rainDataFile + "'");
        }

        private static string GetRunFilePath(HydraModelExecution modelExecution, string filename)
        {
            return Path.Combine(Path.Combine(modelExecution.RunDirectory, ExecutionConsts.WorkingDirectoryName), filename);
        }
    }
}
