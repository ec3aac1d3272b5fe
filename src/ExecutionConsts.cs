namespace FendaVia.Influx.Hydra;

/// <summary>
/// These names are used exactly as written; renaming one changes every directory path built from
/// it.
/// </summary>
internal static class ExecutionConsts
{
    /// <summary>
    ///     Gets the working directory (travail).
    /// </summary>
    public const string WorkingDirectoryName = "travail";

    /// <summary>
    ///     Gets the result directory (res).
    /// </summary>
    public const string ResultsDirectoryName = "res";

    /// <summary>
    ///     Gets the clone input directory (TR).
    /// </summary>
    public const string CloneInputsDirectoryName = "TR";
}
