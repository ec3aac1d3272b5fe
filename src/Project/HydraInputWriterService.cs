/*
 * Prepares a run directory with the input files a model run needs, all sharing one context. Write
 * checks cancellation, runs the template preparation script, and requires the run directory to
 * exist before creating its working and results subfolders. It then hands rain, dry weather
 * inflow, control rule, boundary condition, initial condition, rerouting and configuration writing
 * to the injected writers. The MagesV1Model flag picks the string control rule writer over the
 * time one, and the MagesV1 flow boundary writer in place of both the general flow and generic
 * boundary writers.
 */
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using FendaVia.Em2s;
using FendaVia.Influx.Hydra.Execution;

namespace FendaVia.Influx.Hydra.Project
{
    /// <summary>
    /// This is the service that allow to write Hydra input to text files.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class HydraInputWriterService : IHydraInputWriterService
    {
        /// <summary>
        /// The script is looked up inside the Templating folder under the context's
        /// InputTemplatePath.
        /// </summary>
        private const string InputGenerationScriptName = "Prepare-Folder.ps1";
        private const string TemplateFolderName = "Templating";
        
        private readonly IRainInputWriterFactory rainInputWriterFactory;
        private readonly IHydraDryWeatherInflowInputWriter inflowWriter;
        private readonly IHydraConfigInputWriter configWriter;
        private readonly IHydraStringControlRuleInputWriter stringControlRuleInputWriter;
        private readonly IHydraTimeControlRuleInputWriter timeControlRuleInputWriter;
        private readonly IHydraLevelBoundaryConditionInputWriter levelBoundaryConditionInputWriter;
        private readonly IHydraFlowBoundaryConditionInputWriterMagesV1 flowBoundaryConditionInputWriterMagesV1;
        private readonly IHydraFlowBoundaryConditionInputWriter flowBoundaryConditionInputWriter;
        private readonly IHydraBoundaryConditionInputWriter boundaryConditionWriter;
        private readonly IHydraStorageTankInitInputWriter storageTankInitInputWriter;
        private readonly IHydraReroutingInputWriter hydraReroutingInputWriter;

        /// <summary>
        /// Initializes a new instance of the <see cref="HydraInputWriterService"/>.
        /// </summary>
        /// <param name="rainInputWriterFactory">Factory used to create rain inputs.</param>
        /// <param name="inflowWriter">Object responsible of the dry weather inflows inputs.</param>
        /// <param name="configWriter">Object responsible of the configuration inputs.</param>
        /// <param name="timeControlRuleInputWriter">Object responsible of control rules with time.</param>
        /// <param name="stringControlRuleInputWriter">Object responsible of control rules as string.</param>
        /// <param name="levelBoundaryConditionInputWriter">Object responsible of the level boundary conditions.</param>
        /// <param name="flowBoundaryConditionInputWriterMagesV1">Object responsible of the flow boundary conditions for Mages V1 models.</param>
        /// <param name="flowBoundaryConditionInputWriter">Object responsible of the flow boundary conditions.</param>
        /// <param name="boundaryConditionWriter">Object responsible of the generic boundary conditions.</param>
        /// <param name="storageTankInitInputWriter">Object responsible to write storage tank initial condition</param>
        /// <param name="hydraReroutingInputWriter">Object responsible to write reroutings. </param>
        public HydraInputWriterService(IRainInputWriterFactory rainInputWriterFactory, IHydraDryWeatherInflowInputWriter inflowWriter, IHydraConfigInputWriter configWriter, IHydraStringControlRuleInputWriter stringControlRuleInputWriter, IHydraTimeControlRuleInputWriter timeControlRuleInputWriter, IHydraLevelBoundaryConditionInputWriter levelBoundaryConditionInputWriter, IHydraFlowBoundaryConditionInputWriterMagesV1 flowBoundaryConditionInputWriterMagesV1, IHydraFlowBoundaryConditionInputWriter flowBoundaryConditionInputWriter, IHydraBoundaryConditionInputWriter boundaryConditionWriter, IHydraStorageTankInitInputWriter storageTankInitInputWriter, IHydraReroutingInputWriter hydraReroutingInputWriter)
        {
            this.rainInputWriterFactory = rainInputWriterFactory;
            this.inflowWriter = inflowWriter;
            this.configWriter = configWriter;
            this.stringControlRuleInputWriter = stringControlRuleInputWriter;
            this.timeControlRuleInputWriter = timeControlRuleInputWriter;
            this.levelBoundaryConditionInputWriter = levelBoundaryConditionInputWriter;
            this.flowBoundaryConditionInputWriterMagesV1 = flowBoundaryConditionInputWriterMagesV1;
            this.flowBoundaryConditionInputWriter = flowBoundaryConditionInputWriter;
            this.boundaryConditionWriter = boundaryConditionWriter;
            this.storageTankInitInputWriter = storageTankInitInputWriter;
            this.hydraReroutingInputWriter = hydraReroutingInputWriter;
        }

        /// <inheritdoc />
        public void Write(HydraInputWriterContext context)
        {
            ValidationHelper.IsNotNull(context);
            // Write checks the token only here. The writers still receive it through the context.
            context.CancellationToken.ThrowIfCancellationRequested();
            
            // The order matters: the run directory must exist once the script returns, and the
            // subfolders must exist before writers that place files in the working directory, such
            // as the dry weather inflow writer.
            CreateBaseFromTemplate(context);
            CreateDirectoryStructure(context.ModelExecution.RunDirectory);
            WriteRainInput(context);
            WriteDryWeatherInflowsInput(context);
            WriteControlRuleInput(context);
            WriteBoundariesConditionsInput(context);
            WriteInitialConditionsInput(context);
            WriteReroutingsInput(context);
            WriteTechnicalInput(context);
        }

        private void CreateBaseFromTemplate(HydraInputWriterContext context)
        {
            var modelExecution = context.ModelExecution;

            var templatePath = Path.Combine(context.InputTemplatePath, TemplateFolderName);
            var scriptPath = Path.Combine(templatePath, InputGenerationScriptName);
            // The script receives its arguments by position in this order: run number, scenario
            // name, template folder and base data folder. A script expecting a different order
            // would get the wrong values. NoProfile skips the user's PowerShell profile, and the
            // unrestricted execution policy applies to this call only.
            var startInfo = new ProcessStartInfo
            {
                FileName = "powershell.exe",
                ArgumentList =
                {
                    "-NoProfile",
                    "-ExecutionPolicy",
                    "unrestricted",
                    "-File",
                    scriptPath,
                    $"{context.ModelExecution.RunNumber}",
                    modelExecution.GetScenarioName(),
                    templatePath,
                    context.BaseDataFolder
                },
                UseShellExecute = false
            };
            
            // The method blocks until the script ends; a script that fails stops the run.
            using (var process = Process.Start(startInfo))
            {
                process.WaitForExit();
                // A non-zero exit code stops Write before any subfolder is created or input file
                // written.
                if (process.ExitCode != 0)
                {
                    throw new InvalidOperationException($"The preparation script {scriptPath} failed with exit code {process.ExitCode}.");
                }
            }
        }

        private void CreateDirectoryStructure(string runDirectory)
        {
            // A missing run directory is an error rather than something to create, since the
            // preparation script is expected to have produced it.
            if (!Directory.Exists(runDirectory))
            {
                throw new InvalidOperationException("Run directory not found");
            }
            
            // Working directory
            Directory.CreateDirectory(Path.Combine(runDirectory, ExecutionConsts.WorkingDirectoryName));

            // Result directories
            Directory.CreateDirectory(Path.Combine(runDirectory, ExecutionConsts.ResultsDirectoryName));
        }

        private void WriteRainInput(HydraInputWriterContext context)
        {
            // The factory chooses a rain writer from the rain boundaries list, and that writer
            // then gets the whole context.
            rainInputWriterFactory.Create(context.RainBoundaries).Write(context);
        }

        private void WriteDryWeatherInflowsInput(HydraInputWriterContext context)
        {
            inflowWriter.WriteInputs(context);
        }

        private void WriteTechnicalInput(HydraInputWriterContext context)
        {
            // Configuration input is written last, after every other input writer has run.
            configWriter.WriteInputs(context);
        }

        private void WriteControlRuleInput(HydraInputWriterContext context)
        {
            // The early return keeps MagesV1 models from also getting the time control rule file.
            if (context.MagesV1Model)
            {
                stringControlRuleInputWriter.WriteInput(context);
                return;
            }
            
            timeControlRuleInputWriter.WriteInput(context);
        }

        private void WriteBoundariesConditionsInput(HydraInputWriterContext context)
        {
            // Level boundaries are written for every model; only the flow and generic boundary
            // writers depend on the flag.
            levelBoundaryConditionInputWriter.WriteLevelBoundariesConditionsInput(context);
            if (context.MagesV1Model)
            {
                // For MagesV1 models the generic boundary writer is skipped as well.
                flowBoundaryConditionInputWriterMagesV1.WriteFlowBoundariesConditionsInput(context);
                return;
            }
            
            flowBoundaryConditionInputWriter.WriteFlowBoundariesConditionsInput(context);
            // The generic boundary writer runs only after the general flow writer, and only for
            // models without the MagesV1Model flag.
            boundaryConditionWriter.WriteBoundaryConditionsInput(context);
        }
        
        private void WriteInitialConditionsInput(HydraInputWriterContext context)
        {
            storageTankInitInputWriter.WriteInputs(context);
        }
        
        private void WriteReroutingsInput(HydraInputWriterContext context)
        {
            hydraReroutingInputWriter.WriteInputs(context);
        }
    }
}
