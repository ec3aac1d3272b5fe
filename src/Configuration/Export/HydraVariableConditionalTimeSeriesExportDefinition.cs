/*
 * Builds a tabular export of variable boundary configurations. Export keeps only
 * HydraVariableBoundaryConfiguration entities, puts the header row from GetHeader first, then
 * appends the rows GetExportLines produces for each configuration, and returns them as a single
 * ConfigurationExport named by FileName. Each row's values must follow the same column order as
 * the header.
 */
using System.Collections.Generic;
using System.Linq;
using FendaVia.Em2s;
using FendaVia.Influx.Configuration.Export;
using FendaVia.Influx.Hydra.Entities;

namespace FendaVia.Influx.Hydra.Configuration.Export;

/// <summary>
/// <see cref="IConfigurationEntityExportDefinition" /> for <see cref="HydraVariableBoundaryConfiguration" />.
/// </summary>
internal class HydraVariableConditionalTimeSeriesExportDefinition : IConfigurationEntityExportDefinition
{
    /// <summary>
    /// Evaluated on each read, so the file name follows the culture current at export time.
    /// </summary>
    internal static string FileName =>
        (string)LocalizableString.FromFormatCurrentCulture(
            HydraResources.ExportDefinitionLabelHydraVariableConditionalTimeSeries);

    internal static string HeaderVariableConditionalTimeSeriesName => "Name";

    internal static string HeaderVariableId => "Variable id";

    internal static string HeaderSubModel => "Sub model";

    internal static string HeaderSerieGuid => "Series GUID";

    internal static string HeaderDefaultValue => "Default value";

    internal static string HeaderDefaultValueUse => "Use default value";

    /// <summary>
    /// Rows fill this column from HoldTime.TotalSeconds, so a 90-minute hold time is written as
    /// 5400.
    /// </summary>
    internal static string HeaderHoldTime => "Hold time (seconds)";

    /// <inheritdoc />
    public List<ConfigurationExport> Export(IEnumerable<EntityBase> entities)
    {
        // OfType drops entities of other types as well as null entries.
        var configurations = entities.OfType<HydraVariableBoundaryConfiguration>();

        // The header is always added, so input with no matching configurations still yields a
        // header-only export.
        var export = new List<ConfigurationExportLine> { GetHeader() };

        export.AddRange(configurations.SelectMany(GetExportLines));
        return new List<ConfigurationExport> { new(export, FileName) };
    }

    /// <summary>
    ///     Get a list of <see cref="ConfigurationExport" /> for <see cref="HydraVariableBoundaryConfiguration" />.
    /// </summary>
    public List<ConfigurationExportLine> GetExportLines(HydraVariableBoundaryConfiguration
                                                            hydraVariableBoundaryConfiguration)
    {
        var res = new List<ConfigurationExportLine>();
        // A null HydraVariableTimeSeries or a null TimeSeriesCollection produces no rows instead
        // of throwing.
        foreach (var hydraVariableTimeSeries in hydraVariableBoundaryConfiguration.HydraVariableTimeSeries
                                                    ?.TimeSeriesCollection
                                                ?? Enumerable.Empty<HydraVariableBoundaryConfigurationTimeSeries>())
        {
            // Each input gets its own row, and the configuration and series columns repeat on
            // every row. Two series with 3 and 0 inputs give 3 rows, and a series with no inputs
            // is left out entirely.
            foreach (var input in hydraVariableTimeSeries.Inputs)
                res.Add(new ConfigurationExportLine(
                            new List<string>
                            {
                                hydraVariableBoundaryConfiguration.Name,
                                hydraVariableTimeSeries.VariableId,
                                hydraVariableTimeSeries.SubModel,
                                ConfigurationExportHelper.GetModelMixedInputTimeSeriesId(input),
                                ConfigurationExportHelper.Format(hydraVariableTimeSeries.DefaultValue),
                                hydraVariableTimeSeries.UseDefaultvalue.ToString(),
                                ConfigurationExportHelper.Format(hydraVariableTimeSeries.HoldTime.TotalSeconds)
                            }
                        ));
        }

        return res;
    }

    /// <summary>
    ///     Get the header line.
    /// </summary>
    public ConfigurationExportLine GetHeader()
    {
        // This order must match the value order in GetExportLines, so change both together.
        return new ConfigurationExportLine(
            new List<string>
            {
                HeaderVariableConditionalTimeSeriesName,
                HeaderVariableId,
                HeaderSubModel,
                HeaderSerieGuid,
                HeaderDefaultValue,
                HeaderDefaultValueUse,
                HeaderHoldTime
            }
        );
    }
}
