using System.Collections.Generic;
using System.IO;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Influx.Hydra.Execution;

namespace FendaVia.Influx.Hydra.Project;

/// <summary>
///     Write a hydra rerouting file.
/// </summary>
public interface IHydraReroutingWriter
{
    /// <summary>
    ///     Write hydra rerouting file.
    /// </summary>
    /// <param name="reroutingConditions">the rerouting conditions.</param>
    /// <returns>Content of the File writer.</returns>
    string Write(IList<HydraReroutingCondition> reroutingConditions);
}
