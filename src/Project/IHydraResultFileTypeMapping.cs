using System.Collections.Generic;

namespace FendaVia.Influx.Hydra.Project;

/// <summary>
///     Internal interface to store mapping between output file and data type
/// </summary>
internal interface IHydraResultFileTypeMapping
{
    /// <summary>
    ///     Register a new file and their types that can be loaded.
    /// </summary>
    /// <param name="fileExtension">the file extension. (Contains 6 letters)</param>
    /// <param name="types">the <see cref="HydraType" />.</param>
    void RegisterTypesForFileExtension(string fileExtension, IEnumerable<HydraType> types);

    /// <summary>
    ///     Check if the file is already register.
    /// </summary>
    /// <param name="fileExtension">file extension</param>
    /// <returns>if the current file extension was already register.</returns>
    bool IsFileExtensionRegistered(string fileExtension);

    /// <summary>
    ///     Check if the given type is matching the current file.
    /// </summary>
    /// <param name="type">The <see cref="HydraType" />.</param>
    /// <param name="fileExtension">the current file.</param>
    bool IsTypeMatchingFile(HydraType type, string fileExtension);
}
