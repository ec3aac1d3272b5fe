/*
 * Writes the storage tank initial conditions file at the root of the run directory, unlike the
 * rain and rerouting files, which go into the working subdirectory. The file is always created or
 * truncated, and it gets content only when the context has a hotstart.
 */
using Microsoft.Extensions.Logging;
using FendaVia.Em2s;
using FendaVia.Influx.Hydra.Execution;
using FendaVia.Influx.Hydra.Project.Input.InitialConditions;
using FendaVia.Influx.Model.Hydraulic.Execution;
using System.Diagnostics.CodeAnalysis;
using System.IO;

namespace FendaVia.Influx.Hydra.Project
{
    public class HydraStorageTankInitInputWriter : IHydraStorageTankInitInputWriter
    {
        private readonly IHydraStorageTankInitWriter hydraInitialConditionWriter;
        private readonly ILogger<HydraStorageTankInitInputWriter> logger;

        public HydraStorageTankInitInputWriter(
            IHydraStorageTankInitWriter hydraInitialConditionWriter,
            ILogger<HydraStorageTankInitInputWriter> logger)
        {
            this.hydraInitialConditionWriter = hydraInitialConditionWriter;
            this.logger = logger;
        }


        [ExcludeFromCodeCoverage]
        public void WriteInputs(HydraInputWriterContext context)
        {
            // ModelExecution is not checked here, though the path below reads its RunDirectory.
            ValidationHelper.IsNotNull(context, nameof(context));
            ValidationHelper.IsNotNull(context.RunStartInfo, nameof(context.RunStartInfo));

            // Placed directly in RunDirectory, not in the working directory name used by the other
            // writers.
            string initialConditionsModelFilePath = Path.Combine(context.ModelExecution.RunDirectory, Consts.HydraStorageTankInitFileName);

            logger.LogInformation("Generating storage tank initial conditions '{0}'", initialConditionsModelFilePath);
            // Opening the stream creates or empties the file even when nothing is written inside.
            using (var initialConditionsFileWriter = new StreamWriter(initialConditionsModelFilePath, append: false))
            {
                // Without a hotstart the file is left empty; with one, the tank initial conditions
                // are formatted by the injected writer.
                if (context.Hotstart != null)
                {
                    initialConditionsFileWriter.Write(hydraInitialConditionWriter.Write(context.StorageTankInitialConditions));
                }
            }
            logger.LogInformation("Storage tank initial conditions file generated at '{0}'", initialConditionsModelFilePath);
        }
    }
}
