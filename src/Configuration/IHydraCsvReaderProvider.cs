using System.Collections.Generic;

namespace FendaVia.Influx.Hydra.Configuration;

/// <summary>
///     Provide a hydra csv readers.
/// </summary>
public interface IHydraCsvReaderProvider
{
    /// <summary>
    ///     Register a reader.
    /// </summary>
    /// <param name="type">type.</param>
    /// <param name="fileHeaders">usable header.</param>
    /// <typeparam name="T">the hydra model object.</typeparam>
    void RegisterReader<T>(HydraReaderType type, IList<FileHeader> fileHeaders) where T : HydraObjectCsvReader;

    /// <summary>
    ///     Get a collection of hydra object readers.
    /// </summary>
    /// <returns>hydra object readers.</returns>
    IList<HydraObjectCsvReader> GetAllReaders();
}
