using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;
using FendaVia.Influx.Hydra.Entities;
using FendaVia.Influx.Hydra.Execution;
using FendaVia.Influx.Hydra.Project;

namespace FendaVia.Influx.Hydra.Project
{
    /// <summary>
    /// Implements converter interface to write hydra config.cmd file as a model input for a simulation.
    /// The options that write inputs and launch the model can be forced with <see cref="HydraRunOptions"/>.
    /// </summary>
    public class HydraConfigInputWriter : IHydraConfigInputWriter
    {
        private const string ConfigFilenamePattern = "{0}.cmd";

        /// <summary>
        /// Writes inputs.
        /// </summary>
        /// <param name="context">Context object, with data to use when writing inputs.</param>
        [ExcludeFromCodeCoverage]
        public void WriteInputs(HydraInputWriterContext context)
        {
            // Config.cmd
            ValidationHelper.IsNotNull(context, nameof(context));
            // MAGES V1 runs require the variable flag to be set beforehand by the level writer,
            // while other models derive it from whether specific boundaries exist.
            if (context.MagesV1Model)
            {
                if (context.HasAtLeastOneVariableLevelBoundaryConditionValue == null)
                {
                    throw new InvalidOperationException("The boolean indicating if at least one boundary condition variable" +
                        " has been set to the zcrue file must be defined.");
                }
            }
            else
            {
                context.HasAtLeastOneVariableLevelBoundaryConditionValue = context.SpecificBoundaries.Count > 0;
            }

            HydraConfigWriter hydraConfigWriter = new HydraConfigWriter();
            string scenarioName = context.ModelExecution.GetScenarioName();
            string configFilename = string.Format(ConfigFilenamePattern, scenarioName);
            // The file is named after the scenario, for example "<scenario>.cmd", and is
            // overwritten in the run directory.
            using (StreamWriter configFile = new StreamWriter(Path.Combine(context.ModelExecution.RunDirectory, configFilename), false))
            {
                configFile.Write(
                    hydraConfigWriter
                        .Write(context.RunStartInfo, context.RunConfiguration, context.Hotstart, context.HasAtLeastOneVariableLevelBoundaryConditionValue.Value,
                        context.MagesV1Model));
            }
        }
    }
}
