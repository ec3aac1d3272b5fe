using FendaVia.Influx.Hydra.Execution;

namespace FendaVia.Influx.Hydra.Project;

/// <summary>
///     Write a hydra spatial rain file.
/// </summary>
public interface IHydraSpatialRainFileWriter
{
    /// <summary>
    ///     Write hydra spatial rain data file in folder named with submodel.
    ///     Only Hydrared version > 7.20 support this feature.
    ///     !! the import reader support only a continuous grid !!
    ///     example file :
    ///     timeStamp
    ///     2014-02-01 08:00:00.0
    ///     2014-02-01 08:20:00.0
    ///     rainMatrix name -10 -10 10 10 0
    ///     1 1 1
    ///     1 2 3
    /// </summary>
    /// <param name="modelExecution">hydra model execution</param>
    /// <param name="hydraSpatialRainWriterContext">Rain writer context</param>
    /// <returns>full name of written rain file</returns>
    string WriteRainFile(HydraModelExecution modelExecution, HydraSpatialRainWriterContext hydraSpatialRainWriterContext);

    /// <summary>
    ///     Write hydra spatial rain config file in folder named with submodel.
    ///     Only Hydrared version > 7.20 support this feature.
    ///     example config file :
    ///     scenario testRainSpat
    ///     runMode simulation
    ///     rainSpatialRead mesh2d.pluie
    /// </summary>
    /// <param name="modelExecution">hydra model execution</param>
    /// <param name="rainDataFile">full name of the rain data file</param>
    void WriteConfigFile(HydraModelExecution modelExecution, string rainDataFile);
}
