using System.Collections.Generic;
using System.IO;

namespace FendaVia.Influx.Hydra.Project;

/// <summary>
///     Write a hydra standard rain file.
/// </summary>
public interface IHydraStandardRainWriter
{
    /// <summary>
    ///     Write hydra standard rain file.
    /// </summary>
    void Write(TextWriter output, IList<HydraStandardRainWriterContext> rainWriterContexts);
}
