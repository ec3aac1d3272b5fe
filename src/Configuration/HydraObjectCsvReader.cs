/*
 * Parses semicolon-separated CSV files into typed line objects by matching header labels to
 * properties marked with HydraFieldColumnLabel. The constructor indexes the header of each
 * configured file once. ProcessFile looks that index up by file name, uses reflection to map each
 * attributed property of the target type to a column position, and fills one object per data row,
 * reporting bad rows and moving on. Derived readers implement Process: they filter files with
 * IsFileSupported, then call ProcessFile and GroupLines and build model objects from the result.
 * Every outcome goes to the reporting service under the metric's enum name.
 */
namespace FendaVia.Influx.Hydra.Configuration;

using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using FendaVia.Em2s;
using FendaVia.Influx.Hydra.Project;
using FendaVia.Influx.Spatial;
using FendaVia.Influx.Utils;

public abstract class HydraObjectCsvReader
{
    private static readonly System.Diagnostics.TraceSource Trace = Consts.CreateTraceSource();

    private static readonly string separator = ";";

    /// <summary>
    /// For each configured file, the column labels with their zero-based positions, built once in
    /// the constructor and read by ProcessFile.
    /// </summary>
    private readonly IList<HeaderLabelsIndex> supportedFiles;
    private readonly IHydraImportReportService reportingService;
    private readonly IHydraNormalizationService normalizationService;

    public HydraObjectCsvReader(IList<FileHeader> supportedFileHeaders, IHydraImportReportService reportingService, IHydraNormalizationService normalizationService)
    {
        ValidationHelper.IsNotNull(supportedFileHeaders);
        ValidationHelper.AllItemsAreNotNull(supportedFileHeaders);
        ValidationHelper.IsNotNull(reportingService);
        ValidationHelper.IsNotNull(normalizationService);

        this.SupportedFilesAndHeaders = supportedFileHeaders;
        this.reportingService = reportingService;
        this.normalizationService = normalizationService;
        this.supportedFiles = [];
        foreach (var file in this.SupportedFilesAndHeaders)
        {
            // The header is split on the single character of the separator, so positions match the
            // cell positions of the data rows.
            var columnLabels = file.Header.Split(separator[0]);
            var i = 0;
            var labelIndexes = new List<LabelIndex>();
            while (i < columnLabels.Length)
            {
                // A label already indexed, compared ignoring case, is skipped, so the first
                // occurrence wins. For "Id;X;x", Id is at 0 and X at 1, and the "x" at position 2
                // is never mapped.
                if (labelIndexes.SingleOrDefault(x => x.Label.Equals(columnLabels[i], StringComparison.InvariantCultureIgnoreCase)) == null)
                {
                    labelIndexes.Add(new LabelIndex(columnLabels[i], i));
                }

                i++;
            }

            this.supportedFiles.Add(new HeaderLabelsIndex(file.FileName, labelIndexes));
        }
    }

    /// <summary>
    /// Gets the supported files and their headers for this reader.
    /// </summary>
    protected IList<FileHeader> SupportedFilesAndHeaders { get; }

    /// <summary>
    /// Processes the specified files and populates the hydraulic network model.
    /// </summary>
    /// <param name="files">The files to be analysed.</param>
    /// <param name="import">The output instance.</param>
    public abstract void Process(FileInfo[] files, HydraModelImport import, ProjectionSystem? projection = null);

    /// <summary>
    /// Processes a single file and returns all the parsed records from it.
    /// </summary>
    /// <param name="file">The file to read.</param>
    /// <typeparam name="THydraObject">The Hydra object type.</typeparam>
    /// <returns>A list of parsed objects in the file.</returns>
    /// <exception cref="InvalidOperationException">If something bad happened.</exception>
    public IList<THydraObject> ProcessFile<THydraObject>(FileInfo file)
        where THydraObject : ModelObjectBaseCsvLine
    {
        // File names are compared ignoring case. If the configuration listed the same name twice,
        // SingleOrDefault would throw here.
        var fileInfo = this.supportedFiles.SingleOrDefault(x => x.FileName.Equals(file.Name, StringComparison.InvariantCultureIgnoreCase));
        // An unsupported file is reported as InvalidFile and then thrown, which stops the caller's
        // Process loop. IsFileSupported matches names by the same rule, so files that pass that
        // filter do not reach this branch.
        if (fileInfo == null)
        {
            var message = "The file " + file.Name + " is not supported by this reader.";
            this.Report(HydraImportReportMetric.InvalidFile, message);
            throw new InvalidOperationException(message);
        }

        var csvLines = new List<THydraObject>();
        var propertiesWithAttributes = GetPropertiesAndFieldAttributesFromType(typeof(THydraObject));
        var props = propertiesWithAttributes.Select(f =>
        {
            // Each attributed property gets the position of the header label that equals its
            // column label after trimming and ignoring case, or null when the header has no such
            // column. Header labels are trimmed here, not when they are indexed.
            var csvIndex = fileInfo.LabelsIndex.SingleOrDefault(l => l.Label.Trim().Equals(f.ColumnLabel, StringComparison.InvariantCultureIgnoreCase));
            return new HydraFieldInfoIndex(f, csvIndex?.Index);
        }).ToList();
        using (var reader = new StreamReader(file.FullName))
        {
            var csv = new CsvReader(reader, separator);
            csv.ReadToEnd();

            // Skip header line
            var i = 0;
            // The first row is the header, so i counts data rows from 1. It is the line number
            // used in every report for this file.
            foreach (var line in csv.ReadToEnd().Skip(1))
            {
                try
                {
                    i++;
                    // THydraObject must have a public parameterless constructor, otherwise every
                    // row fails in the catch below.
                    var csvLine = (THydraObject)Activator.CreateInstance(typeof(THydraObject))!;

                    var lineIsNotValid = false;
                    foreach (var item in props)
                    {
                        // A column missing from the header is missing for every row. A missing
                        // required column therefore gets every row of the file reported and
                        // dropped, while a missing optional column just leaves the property at its
                        // default.
                        if (item.Index == null)
                        {
                            if (item.FieldInfo.IsRequired)
                            {
                                this.Report(HydraImportReportMetric.InvalidLineMissingRequired, $"{file.Name} : line {i} : Column {item.FieldInfo.ColumnLabel}");
                                lineIsNotValid = true;
                                break;
                            }
                            else
                            {
                                continue;
                            }
                        }

                        // A column position equal to the row's cell count lies just past the last
                        // cell, so the property keeps its default. A larger position throws, and
                        // the catch below reports the row as invalid.
                        if (item!.Index!.Value == line.Length)
                        {
                            continue;
                        }

                        if (item.Index.Value > line.Length)
                        {
                            throw new InvalidOperationException("Invalid line");
                        }

                        // The conversion depends on the property type. A string field flagged
                        // Normalize is then passed through the normalization service before it is
                        // set.
                        var value = GetFieldValue(line[item.Index.Value], item.FieldInfo.Property.PropertyType);
                        if (item.FieldInfo.Normalize && value is string strValue)
                        {
                            value = this.normalizationService.NormalizeIdentifier(strValue);
                        }

                        item.FieldInfo.Property.SetValue(csvLine, value);
                    }

                    // Only the missing-required check sets this flag. That loop breaks at the
                    // first such column, so each row gets at most one report.
                    if (lineIsNotValid)
                    {
                        continue;
                    }

                    csvLines.Add(csvLine);
                }
                catch (System.Exception ex)
                {
                    this.Report(HydraImportReportMetric.InvalidLine, $"{file.Name} > line {i} : {ex.Message} ");
                    Trace.TraceError($"Error while processing {file.Name} > line #{i} : {ex.Message}");
                }
            }
        }

        // ValidFile is reported for every file that gets this far, even when some or all of its
        // rows were rejected.
        this.Report(HydraImportReportMetric.ValidFile, file.Name);

        return csvLines;
    }

    /// <summary>
    /// Groups the <paramref name="lines"/> by the UniqueIdentifier.
    /// </summary>
    /// <param name="lines">The lines to be grouped.</param>
    /// <typeparam name="THydraObject">The hydraulic Object type.</typeparam>
    /// <returns>A list of grouped lines.</returns>
    public IList<HydraObjectCsvLineGroup<THydraObject>> GroupLines<THydraObject>(IList<THydraObject> lines)
        where THydraObject : ModelObjectBaseCsvLine
    {
        // GroupBy keeps the groups in the order their identifiers first appear and keeps each
        // group's rows in file order. Derived readers that take the first row of a group therefore
        // get the earliest row in the file.
        return lines.GroupBy(line => line.UniqueIdentifier)
                    .Select(item => new HydraObjectCsvLineGroup<THydraObject>(item.Key, item.ToList()))
                    .ToList();
    }

    /// <summary>
    /// Reports a failure while reading the data.
    /// </summary>
    /// <param name="metricKey">The key to be used.</param>
    /// <param name="message">The failure message.</param>
    protected void Report(HydraImportReportMetric metricKey, string message)
    {
        // The metric key is the enum member's name, so FoundNode is sent as "FoundNode".
        this.reportingService.Report(metricKey.ToString("g"), message);
    }

    /// <summary>
    /// Reports a metric.
    /// </summary>
    /// <param name="metricKey">The key to be used.</param>
    /// <param name="value">The value to be sent.</param>
    protected void Report(HydraImportReportMetric metricKey, int value)
    {
        this.reportingService.Report(metricKey.ToString("g"), value);
    }

    /// <summary>
    /// Compares against the configured file names ignoring case, the same rule ProcessFile uses.
    /// </summary>
    protected bool IsFileSupported(string fileName)
    {
        return this.SupportedFilesAndHeaders.Any(x => x.FileName.Equals(fileName, StringComparison.InvariantCultureIgnoreCase));
    }

    /// <summary>
    /// Maps the public properties that carry HydraFieldColumnLabel, inherited ones included. A
    /// property counts as required when it also carries Required. The label is trimmed so it can
    /// match the trimmed header labels.
    /// </summary>
    private static IList<HydraFieldInfo> GetPropertiesAndFieldAttributesFromType(Type type)
    {
        var fields = new List<HydraFieldInfo>();

        var properties = type.GetProperties();
        foreach (var columnProperty in properties)
        {
            if (Attribute.IsDefined(columnProperty, typeof(HydraFieldColumnLabelAttribute), true))
            {
                var hydraInfoAttr = columnProperty.GetCustomAttribute<HydraFieldColumnLabelAttribute>();
                var isRequiredAttr = columnProperty.GetCustomAttribute<RequiredAttribute>();
                fields.Add(new HydraFieldInfo(hydraInfoAttr!.ColumnLabel.Trim(), isRequiredAttr != null, columnProperty, hydraInfoAttr.Normalize));
            }
        }

        return fields;
    }

    /// <summary>
    /// Supports only int, double and string; any other property type throws and the row is reported
    /// invalid. For int and double, a lone "-" means 0, and numbers are parsed with the invariant
    /// culture, so "2.5" parses as a double while "2,5" throws. An empty cell throws for numbers
    /// and stays an empty string for strings.
    /// </summary>
    private static object GetFieldValue(string value, Type fieldType)
    {
        if (fieldType == typeof(int))
        {
            if (value == "-")
            {
                return 0;
            }

            return int.Parse(value, CultureInfo.InvariantCulture);
        }

        if (fieldType == typeof(string))
        {
            return value;
        }

        if (fieldType == typeof(double))
        {
            if (value == "-")
            {
                return 0d;
            }

            return double.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        throw new InvalidOperationException("Unsupported field type.");
    }

    /// <summary>
    /// A configured file name paired with the label positions of its header.
    /// </summary>
    private class HeaderLabelsIndex
    {
        public HeaderLabelsIndex(string fileName, IList<LabelIndex> labelsIndex)
        {
            this.LabelsIndex = labelsIndex;
            this.FileName = fileName;
        }

        public string FileName { get; set; }

        public IList<LabelIndex> LabelsIndex { get; set; }
    }

    private class LabelIndex
    {
        public LabelIndex(string label, int index)
        {
            Label = label;
            Index = index;
        }

        public string Label { get; set; }

        public int Index { get; set; }
    }

    /// <summary>
    /// Pairs a mapped property with its column position in the current file, or null when the
    /// header lacks that column.
    /// </summary>
    private class HydraFieldInfoIndex
    {
        public HydraFieldInfoIndex(HydraFieldInfo fieldInfo, int? index)
        {
            this.FieldInfo = fieldInfo;
            this.Index = index;
        }

        public HydraFieldInfo FieldInfo { get; }

        public int? Index { get; }
    }
}
