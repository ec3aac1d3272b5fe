/*
 * Copies a run's input files into a separate clone directory inside the run directory. All .rad
 * files and two named files come from the working subdirectory, and the rest come from the run
 * directory itself. Files that do not exist are skipped, and copies already in the target are
 * overwritten.
 */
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
            string targetDirectory = Path.Combine(runDirectory, ExecutionConsts.CloneInputsDirectoryName);
            string sourceDirectory = Path.Combine(runDirectory, ExecutionConsts.WorkingDirectoryName);
            if (!Directory.Exists(targetDirectory))
            {
                Directory.CreateDirectory(targetDirectory);
            }

            // Directory.GetFiles throws if the working subdirectory does not exist, so it must be
            // present before cloning.
            foreach (var file in Directory.GetFiles(sourceDirectory, "*.rad"))
            {
                CopyFile(Path.GetFileName(file), sourceDirectory, targetDirectory);
            }

            // Each file is looked up in the directory passed alongside it: the dry weather inflow
            // and rerouting files in the working subdirectory, the others in the run directory.
            CopyFile(Consts.DryWeatherInflowFilename, sourceDirectory, targetDirectory);
            CopyFile(Consts.HydraStorageTankInitFileName, runDirectory, targetDirectory);
            CopyFile(Consts.ReroutingFilename, sourceDirectory, targetDirectory);
            CopyFile(Consts.RtcDefaultFileName, runDirectory, targetDirectory);
            CopyFile(Consts.RtcFileName, runDirectory, targetDirectory);
            CopyFile(Consts.LevelBoundariesConditionsFileName, runDirectory, targetDirectory);
            CopyFile(Consts.SettingFileName, runDirectory, targetDirectory);
            CopyFile(Consts.BoundaryConditionsFileName, runDirectory, targetDirectory);
            CopyFile(Consts.FlowBoundariesConditionsFileName, runDirectory, targetDirectory);
            CopyFile(Consts.FlowBoundariesConditionsFileNameMagesV1, runDirectory, targetDirectory);
        }

        /// <summary>
        /// Returns silently when the source file is absent, so callers need not check optional
        /// inputs. Overwrite is on, so cloning twice refreshes the copies.
        /// </summary>
        private static void CopyFile(string fileName, string sourceDirectoryPath, string targetDirectoryPath)
        {
            string sourceFilePath = Path.Combine(sourceDirectoryPath, fileName);
            if (!File.Exists(sourceFilePath))
            {
                return;
            }

            File.Copy(sourceFilePath, Path.Combine(targetDirectoryPath, fileName), true);
        }
    }
}
