/*
 * Writes the two files of a spatial rain input into the run's working directory: a rain matrix
 * file and a configuration file that refers to it. WriteRainFile must run first, because it
 * returns the full matrix path that WriteConfigFile needs. Both file names come from patterns
 * filled with the scenario name, and the content of each file is produced by the injected spatial
 * rain writer.
 */
using FendaVia.Em2s;
using FendaVia.Influx.Hydra.Project.Input.Rain.Spatial;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using FendaVia.Influx.Hydra.Execution;

namespace FendaVia.Influx.Hydra.Project
{
    public class HydraSpatialRainFileWriter : IHydraSpatialRainFileWriter
    {
        protected TraceSource Trace { get; } = Consts.CreateTraceSource();

        private readonly IHydraSpatialRainWriter hydraSpatialRainWriter;

        public HydraSpatialRainFileWriter(IHydraSpatialRainWriter hydraSpatialRainWriter)
        {
            this.hydraSpatialRainWriter = hydraSpatialRainWriter;
        }

        /// <summary>
        /// Returns the full path of the written matrix file, which the caller passes on to
        /// WriteConfigFile.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public string WriteRainFile(HydraModelExecution modelExecution, HydraSpatialRainWriterContext hydraSpatialRainWriterContext)
        {
            // The scenario name fills the filename pattern, so repeated runs of the same scenario
            // in one directory reuse one file name.
            string rainDataFilename = string.Format(Consts.RainMatrixFilenamePattern, modelExecution.GetScenarioName());
            string rainDataFile = GetRunFilePath(modelExecution, rainDataFilename);
            Trace.TraceInformation("Generating rain matrix file '" + rainDataFilename + "'...");
            // append: false truncates any earlier matrix file before the writer streams the data.
            using (var rainDataFileWriter = new StreamWriter(rainDataFile, append: false))
            {
                hydraSpatialRainWriter.WriteRainData(rainDataFileWriter, hydraSpatialRainWriterContext);
            }
            Trace.TraceInformation("Rain matrix file generated at '" + rainDataFile + "'");

            return rainDataFile;
        }

        [ExcludeFromCodeCoverage]
        public void WriteConfigFile(HydraModelExecution modelExecution, string rainDataFile)
        {
            ValidationHelper.IsNotNull(modelExecution, nameof(modelExecution));
            // Rejects a null, empty or whitespace path, since only its file name is embedded in
            // the configuration.
            ValidationHelper.IsNotNullOrWhiteSpace(rainDataFile, nameof(rainDataFile));

            string rainConfigurationFilename = string.Format(Consts.RainConfigFilenamePattern, modelExecution.GetScenarioName());
            string rainConfigFile = GetRunFilePath(modelExecution, rainConfigurationFilename);
            Trace.TraceInformation("Generating rain configuration file '" + rainConfigurationFilename + "'...");
            using (var rainDataConfigFileWriter = new StreamWriter(rainConfigFile, append: false))
            {
                // Only the file name is passed, not the full path. Both files are written into the
                // same working directory by GetRunFilePath.
                hydraSpatialRainWriter.WriteRainConfig(rainDataConfigFileWriter, modelExecution.GetScenarioName(), Path.GetFileName(rainDataFile));
            }
            Trace.TraceInformation("Rain configuration file generated at '" + rainConfigFile + "'");
        }

        /// <summary>
        /// Builds RunDirectory, then the working directory name, then the file name, the same
        /// layout the rerouting and standard rain writers use.
        /// </summary>
        private static string GetRunFilePath(HydraModelExecution modelExecution, string filename)
        {
            return Path.Combine(Path.Combine(modelExecution.RunDirectory, ExecutionConsts.WorkingDirectoryName), filename);
        }
    }
}
