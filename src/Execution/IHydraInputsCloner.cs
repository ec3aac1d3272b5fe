using FendaVia.Influx.Hydra;

namespace FendaVia.Influx.Hydra.Execution;

/// <summary>
///     Clone designed inputs for current execution.
/// </summary>
public interface IHydraInputsCloner
{
    /// <summary>
    ///     Clone input files.
    /// </summary>
    /// <param name="runDirectory">the run directory.</param>
    void CloneInputs(string runDirectory);
}
