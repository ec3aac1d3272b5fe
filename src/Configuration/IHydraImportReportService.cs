using FendaVia.Em2s;
using FendaVia.Influx.Configuration;
using FendaVia.Influx.Resources;

namespace FendaVia.Influx.Hydra.Configuration;

/// <summary>
///     Hydra import report metric.
/// </summary>
public enum HydraImportReportMetric
{
    /// <summary>
    ///     Valid file.
    /// </summary>
    ValidFile,

    /// <summary>
    ///     Invalid file.
    /// </summary>
    InvalidFile,

    /// <summary>
    ///     Invalid line with a missing required value.
    /// </summary>
    InvalidLineMissingRequired,

    /// <summary>
    ///     Invalid line.
    /// </summary>
    InvalidLine,

    /// <summary>
    ///     Found Catchment.
    /// </summary>
    FoundCatchment,
    /// <summary>
    ///     Found Node.
    /// </summary>
    FoundNode,
    /// <summary>
    ///     Found Link.
    /// </summary>
    FoundLink,
    /// <summary>
    ///     Found Pump.
    /// </summary>
    FoundPump,
    /// <summary>
    ///     Found Weir.
    /// </summary>
    FoundWeir,
    /// <summary>
    ///     Found Valve.
    /// </summary>
    FoundValve,
    /// <summary>
    ///     Found Storage tank.
    /// </summary>
    FoundStorageTank,
    /// <summary>
    ///     Found Branch.
    ///     Only in mages v1 models.
    /// </summary>
    FoundBranch,

    /// <summary>
    ///     An alias was added.
    /// </summary>
    AliasAdded,

    /// <summary>
    ///     Skipped an alias name.
    /// </summary>
    SkippedAliasName,

    /// <summary>
    ///     Skipped a storage tank.
    /// </summary>
    SkippedStorageTank,

    /// <summary>
    ///     Skipped a link.
    /// </summary>
    SkippedLink,

    /// <summary>
    ///     Skipped an injectable node.
    /// </summary>
    SkippedInjectableNode,

    /// <summary>
    ///     Skipped a branch
    ///     Only in mages v1 models.
    /// </summary>
    SkippedBranch,

    /// <summary>
    ///     Valid Pump.
    /// </summary>
    ValidPump,
    /// <summary>
    ///     Valid Branch.
    /// </summary>
    ValidBranch,
    /// <summary>
    ///     Valid Weir.
    /// </summary>
    ValidWeir,
    /// <summary>
    ///     Valid Valve.
    /// </summary>
    ValidValve,
    /// <summary>
    ///     Valid Storage tank.
    /// </summary>
    ValidStorageTank,

    /// <summary>
    ///     Added Equipment.
    /// </summary>
    AddedEquipment,

    /// <summary>
    ///     Deleted Equipment.
    /// </summary>
    DeletedEquipment,

    /// <summary>
    ///     Updated Equipment.
    /// </summary>
    UpdatedEquipment
}

/// <summary>
///     Hydra import report service.
/// </summary>
public interface IHydraImportReportService
{
    /// <summary>
    ///     Add report entry.
    /// </summary>
    /// <param name="metricKey">metric key.</param>
    /// <param name="message">message.</param>
    void Report(string metricKey, string message = null);

    /// <summary>
    ///     Add report entry.
    /// </summary>
    /// <param name="metricKey">metric key.</param>
    /// <param name="value">value.</param>
    void Report(string metricKey, int value);

    /// <summary>
    ///     Export the report.
    /// </summary>
    string ExportReport();
}
