using System.IO;
using FendaVia.Influx.Hydra.Execution;

namespace FendaVia.Influx.Hydra.Project;

/// <summary>
///     Write a hydra spatial rain file.
/// </summary>
public interface IHydraSpatialRainWriter
{
    /// <summary>
    ///     Write hydra spatial rain config file.
    ///     Only Hydrared version > 7.20 support this feature.
    ///     !! the import reader support only a continuous grid !!
    ///     example config file :
    ///     scenario testRainSpat
    ///     runMode simulation
    ///     rainSpatialRead mesh2d.pluie
    /// </summary>
    void WriteRainConfig(TextWriter output, string scenarioName, string rainMatrixFilename);

    /// <summary>
    ///     Write hydra spatial rain data file.
    ///     Only Hydrared version > 7.20 support this feature.
    ///     example file :
    ///     timeStamp
    ///     2014-02-01 08:00:00.0
    ///     2014-02-01 08:20:00.0
    ///     rainMatrix name -10 -10 10 10 0
    ///     1 1 1
    ///     1 2 3
    /// </summary>
    void WriteRainData(TextWriter output, HydraSpatialRainWriterContext hydraSpatialRainWriterContext);
}
