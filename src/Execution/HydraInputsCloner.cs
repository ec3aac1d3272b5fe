using System.Diagnostics.CodeAnalysis;
using System.IO;
using FendaVia.Em2s;

namespace FendaVia.Influx.Hydra.Execution
{
    [ExcludeFromCodeCoverage]
    public class HydraInputsCloner : IHydraInputsCloner
    {
        /// <inheritdoc />
        public void CloneInputs(string runDirectory)
        {
            ValidationHelper.IsNotNullOrWhiteSpace(runDirectory);
            // TR is created when absent, but the travail source folder must already exist or
            // GetFiles throws.
            string travailDirectory = Path.Combine(runDirectory, ExecutionConsts.CloneInputsDirectoryName);
            string sourceDirectory = Path.Combine(runDirectory, ExecutionConsts.WorkingDirectoryName);
            if (!Directory.Exists(travailDirectory))
            {
                Directory.CreateDirectory(travailDirectory);
            }

            // Every .rad file in the travail folder is copied, whatever its name.
            foreach (var file in Directory.GetFiles(sourceDirectory, "*.rad"))
            {
                CopyFile(Path.GetFileName(file), sourceDirectory, travailDirectory);
            }

            // Files not found are skipped silently, so a run proceeds with whatever subset exists.
            CopyFile(Consts.DryWeatherInflowFilename, sourceDirectory, travailDirectory);
            // These files come from the run directory itself, while the others come from its
            // travail subfolder.
            CopyFile(Consts.HydraStorageTankInitFileName, runDirectory, travailDirectory);
            CopyFile(Consts.ReroutingFilename, sourceDirectory, travailDirectory);
            CopyFile(Consts.RtcDefaultFileName, runDirectory, travailDirectory);
            CopyFile(Consts.RtcFileName, runDirectory, travailDirectory);
            CopyFile(Consts.LevelBoundariesConditionsFileName, runDirectory, travailDirectory);
            CopyFile(Consts.SettingFileName, runDirectory, travailDirectory);
            CopyFile(Consts.BoundaryConditionsFileName, runDirectory, travailDirectory);
            CopyFile(Consts.FlowBoundariesConditionsFileName, runDirectory, travailDirectory);
            CopyFile(Consts.FlowBoundariesConditionsFileNameMagesV1, runDirectory, travailDirectory);
        }

        private static void CopyFile(string fileName, string sourceDirectoryPath, string targetDirectoryPath)
        {
            string sourceFilePath = Path.Combine(sourceDirectoryPath, fileName);
            if (!File.Exists(sourceFilePath))
            {
                return;
            }

            // Overwrites any copy already in TR, so a rerun picks up the current source files.
            File.Copy(sourceFilePath, Path.Combine(targetDirectoryPath, fileName), true);
        }
    }
}
