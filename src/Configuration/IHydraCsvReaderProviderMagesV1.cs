using System.Collections.Generic;

namespace FendaVia.Influx.Hydra.Configuration;

/// <summary>
///     Provide a hydra csv readers.
/// </summary>
public interface IHydraCsvReaderProviderMagesV1
{
    /// <summary>
    ///     Register a reader.
    /// </summary>
    /// <param name="type">type.</param>
    /// <param name="fileHeaders">usable header.</param>
    /// <typeparam name="T">the hydra model object.</typeparam>
    void RegisterReader<T>(HydraReaderTypeMagesV1 type, IList<FileHeaderMagesV1> fileHeaders)
        where T : HydraObjectCsvReaderMagesV1;

    /// <summary>
    ///     Get a collection of hydra object readers.
    /// </summary>
    /// <returns>hydra object readers.</returns>
    IList<HydraObjectCsvReaderMagesV1> GetAllReaders();
}
