/*
 * Parses semicolon-separated CSV files into typed row objects by reflection and serves as the
 * shared base for the per-object readers. The constructor indexes each configured header once,
 * mapping column labels to positions. ProcessFile then matches a file by name, pairs every
 * attributed property of the row type with its column position, and fills one object per data row.
 * Bad rows are reported and skipped rather than aborting the file. Subclasses call
 * IsFileSupported, ProcessFile and GroupLines in that order from their Process override, and send
 * results through the Report overloads.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using FendaVia.Em2s;
using FendaVia.Influx.Hydra.Project;
using FendaVia.Influx.Spatial;
using FendaVia.Influx.Utils;

namespace FendaVia.Influx.Hydra.Configuration
{
    public abstract class HydraObjectCsvReaderMagesV1
    {
        static readonly TraceSource Trace = Consts.CreateTraceSource();
        private static readonly string separator = ";";
        /// <summary>
        /// One entry per configured header, holding the file name and the label-to-position list
        /// built in the constructor.
        /// </summary>
        private readonly IList<HeaderLabelsIndex> supportedFiles;

        private readonly IHydraImportReportService reportingService;
        private readonly IHydraNormalizationService normalizationService;

        public HydraObjectCsvReaderMagesV1(IList<FileHeaderMagesV1> supportedFileHeaders, IHydraImportReportService reportingService, IHydraNormalizationService normalizationService)
        {
            ValidationHelper.IsNotNull(supportedFileHeaders);
            ValidationHelper.AllItemsAreNotNull(supportedFileHeaders);
            ValidationHelper.IsNotNull(reportingService);
            ValidationHelper.IsNotNull(normalizationService);

            this.SupportedFilesAndHeaders = supportedFileHeaders;
            this.reportingService = reportingService;
            this.normalizationService = normalizationService;
            
            // setup the supported files and the index of the label.
            this.supportedFiles = new List<HeaderLabelsIndex>();
            foreach (FileHeaderMagesV1 fileHeader in this.SupportedFilesAndHeaders)
            {
                string[] columnLabels = fileHeader.Header.Split(new string[] { separator }, StringSplitOptions.None);
                List<LabelIndex> labels = new List<LabelIndex>();
                for (int i = 0; i < columnLabels.Length; i++)
                {
                    // Duplicate labels are matched without regard to case, and only the first
                    // position is kept; for a header "ID;Name;id" the list holds ID at 0 and Name
                    // at 1, and position 2 is never read.
                    if (labels.SingleOrDefault(x => x.Label.Equals(columnLabels[i], StringComparison.InvariantCultureIgnoreCase)) == null)
                    {
                        labels.Add(new LabelIndex(columnLabels[i], i));
                    }
                }
                this.supportedFiles.Add(new HeaderLabelsIndex(fileHeader.FileName, labels));
            }            
        }
        
        /// <summary>
        /// IsFileSupported looks names up here, while ProcessFile uses the indexed list; both are
        /// built from the same input, so a name accepted by one is found by the other.
        /// </summary>
        protected IList<FileHeaderMagesV1> SupportedFilesAndHeaders { get; }
        
        /// <summary>
        /// Throws so that each concrete reader must provide its own Process; only readers that
        /// convert coordinates need the projection argument.
        /// </summary>
        public virtual void Process(FileInfo[] files, HydraModelImport import, ProjectionSystem projection = null)
        {
            throw new NotSupportedException();
        }

        public IList<THydraObject> ProcessFile<THydraObject>(FileInfo file) where THydraObject : ModelObjectBaseCsvLineMagesV1
        {
            // File names are compared ignoring case; SingleOrDefault throws if two configured
            // headers share the same file name.
            var fileInfo = this.supportedFiles.SingleOrDefault(x => x.FileName.Equals(file.Name, StringComparison.InvariantCultureIgnoreCase));
            if (fileInfo == null)
            {
                var message = "The file " + file.Name + " is not supported by this reader.";
                Report(HydraImportReportMetric.InvalidFile, message);
                throw new InvalidOperationException(message);
            }

            var result = new List<THydraObject>();

            // Retrieve infos about fields we are interested in.
            // We combine information obtained from files header and from field's attribute.
            IList<HydraFieldInfoIndex> fieldsInfoIndex = GetPropertiesAndFieldAttributesFromType(typeof(THydraObject)).Select(f =>
            {
                // A property whose column label is absent from the header gets a null index. This
                // is worked out once per file, so the outcome applies identically to every row.
                LabelIndex labelIndex = fileInfo.LabelsIndex.SingleOrDefault(l => l.Label.Equals(f.ColumnLabel, StringComparison.InvariantCultureIgnoreCase));
                return new HydraFieldInfoIndex(f, labelIndex?.Index);
            }).ToList();

            using (var reader = new StreamReader(file.FullName))
            {
                var csvReader = new CsvReader(reader, separator);
                csvReader.ReadToEnd(); // Don't forget to read the header, to initialize the content of the reader!
                var currentLineNumber = 0;
                // Skip(1) drops the first row of the second ReadToEnd result; currentLineNumber
                // counts only the rows after it, starting at 1, so reported numbers are data-row
                // numbers.
                foreach (var line in csvReader.ReadToEnd().Skip(1))
                {
                    currentLineNumber++;
                    try
                    {
                        // Requires the row type to have a public parameterless constructor;
                        // properties whose column is absent keep their defaults, such as 0 for a
                        // double and null for a string.
                        var hydraObject = (THydraObject)Activator.CreateInstance(typeof(THydraObject));

                        // fill property with values.
                        var ignoreLine = false;
                        foreach (var fieldInfoIndex in fieldsInfoIndex)
                        {
                            if (fieldInfoIndex.Index == null)
                            {
                                // Because the index is null for the whole file, a required column
                                // missing from the header rejects every row, and each rejection is
                                // reported separately.
                                if (fieldInfoIndex.FieldInfo.IsRequired)
                                {
                                    Report(HydraImportReportMetric.InvalidLineMissingRequired, $"{file.Name} : line {currentLineNumber} : Column {fieldInfoIndex.FieldInfo.ColumnLabel}");
                                    ignoreLine = true;
                                    break;
                                }

                                continue;
                            }

                            // A column whose position equals the number of values in the row is
                            // skipped and keeps its default; with three values, position 3 is left
                            // unset, while position 4 throws and rejects the row.
                            if (fieldInfoIndex.Index != line.Length)
                            {
                                if (fieldInfoIndex.Index > line.Length)
                                {
                                    throw new InvalidOperationException("Invalid line");
                                }

                                // Parse failures, such as an empty or non-numeric value in a
                                // double column, throw here and are handled by the catch below
                                // like any other bad row.
                                object value = GetFieldValue(line[fieldInfoIndex.Index.Value], fieldInfoIndex.FieldInfo.Property.PropertyType);
                                // Only string values are normalized, and only for properties whose
                                // attribute enables Normalize.
                                if (fieldInfoIndex.FieldInfo.Normalize && value is string s)
                                {
                                    value = this.normalizationService.NormalizeIdentifier(s);
                                }
                                fieldInfoIndex.FieldInfo.Property.SetValue(hydraObject, value);
                            }
                        }

                        // ignoreLine carries the break out of the inner loop so the partly filled
                        // object is not added.
                        if (ignoreLine)
                        {
                            continue;
                        }

                        result.Add(hydraObject);
                    }
                    catch (Exception ex)
                    {
                        // Any exception in a row, including the "Invalid line" and parse errors
                        // above, drops just that row; it is both reported and traced, and the loop
                        // moves on to the next row.
                        this.Report(HydraImportReportMetric.InvalidLine, $"{file.Name} > line {currentLineNumber} : {ex.Message} ");
                        Trace.TraceError($"Error while processing {file.Name} > line #{currentLineNumber} : {ex.Message}");
                    }
                }
            }
            
            // ValidFile is reported once the file has been read, however many of its rows were
            // rejected.
            Report(HydraImportReportMetric.ValidFile, file.Name);
            return result;
        }

        public IList<HydraObjectCsvLineGroupMagesV1<THydraObject>> GroupLines<THydraObject>(IList<THydraObject> lines) where THydraObject : ModelObjectBaseCsvLineMagesV1
        {
            // GroupBy orders keys by first appearance and keeps rows in file order within each
            // key; rows with a null UniqueIdentifier form one group whose key is null.
            return lines.GroupBy(line => line.UniqueIdentifier).Select(item => new HydraObjectCsvLineGroupMagesV1<THydraObject>(item.Key, item.ToList())).ToList();
        }

        /// <summary>
        /// Reports a result that is the result of an import.
        /// </summary>
        /// <param name="metricKey">Metric kind that is reported.</param>
        /// <param name="message">Message providing a description of the reported item.</param>
        protected void Report(HydraImportReportMetric metricKey, string message)
        {
            // The "g" format yields the enum member's name, which becomes the metric key string
            // passed to the reporting service.
            this.reportingService.Report(metricKey.ToString("g"), message);
        }

        /// <summary>
        /// Reports a count result that is the result of an import.
        /// </summary>
        /// <param name="metricKey">Algorithm Metric kind that is reported.</param>
        /// <param name="value">Value associated with the result report.</param>
        protected void Report(HydraImportReportMetric metricKey, int value)
        {
            this.reportingService.Report(metricKey.ToString("g"), value);
        }

        /// <summary>
        /// Callers check this before ProcessFile so that unrelated files are ignored silently
        /// instead of being reported as InvalidFile.
        /// </summary>
        protected bool IsFileSupported(string fileName)
        {
            return this.SupportedFilesAndHeaders.Any(x => x.FileName.Equals(fileName, StringComparison.InvariantCultureIgnoreCase));
        }
        
        private static IList<HydraFieldInfoMagesV1> GetPropertiesAndFieldAttributesFromType(Type type)
        {
            List<HydraFieldInfoMagesV1> result = new List<HydraFieldInfoMagesV1>();
            // GetProperties returns public properties, including those inherited from a base row
            // type, so attributed properties declared there are read as well.
            foreach (var property in type.GetProperties())
            {
                if (Attribute.IsDefined(property, typeof(HydraFieldColumnLabelAttributeMagesV1), true))
                {
                    var attribute = property.GetCustomAttribute<HydraFieldColumnLabelAttributeMagesV1>();
                    // A property counts as required only when it carries RequiredAttribute.
                    var required = property.GetCustomAttribute<RequiredAttribute>();
                    HydraFieldInfoMagesV1 infos = new HydraFieldInfoMagesV1(attribute.ColumnLabel, required != null, property, attribute.Normalize);
                    result.Add(infos);
                }
            }
            return result;
        }

        /// <summary>
        /// Only int, string and double properties are supported. Numbers are parsed with the
        /// invariant culture, so "12.5" reads as twelve and a half whatever the machine locale. Any
        /// other property type throws, rejecting each row that reaches that property.
        /// </summary>
        private static object GetFieldValue(string value, Type fieldType)
        {
            if (fieldType == typeof(int))
            {
                return int.Parse(value, CultureInfo.InvariantCulture);
            }

            if (fieldType == typeof(string))
            {
                return value;
            }

            if (fieldType == typeof(double))
            {
                return double.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture);
            }

            throw new InvalidOperationException("Unsupported field type.");
        }

        /// <summary>
        /// Result of indexing one configured header: its file name and the label positions kept
        /// after duplicate labels are dropped.
        /// </summary>
        private class HeaderLabelsIndex
        {
            public HeaderLabelsIndex(string fileName, IList<LabelIndex> labelsIndex)
            {
                this.LabelsIndex = labelsIndex;
                this.FileName = fileName;
            }

            public string FileName { get; set; }
            /// <summary>
            /// Contains the label of this column and its index.
            /// Index is the index of the column data.
            /// </summary>
            public IList<LabelIndex> LabelsIndex { get; set; }
        }

        private class LabelIndex
        {
            public LabelIndex(string label, int index)
            {
                this.Label = label;
                this.Index = index;
            }
            
            public string Label { get; set; }
            
            public int Index { get; set; }
        }

        /// <summary>
        /// Pairs a row property's metadata with its column position in the current file, or with
        /// null when the header has no such column.
        /// </summary>
        private class HydraFieldInfoIndex
        {
            public HydraFieldInfoIndex(HydraFieldInfoMagesV1 fieldInfo, int? index)
            {
                this.FieldInfo = fieldInfo;
                this.Index = index;
            }

            public HydraFieldInfoMagesV1 FieldInfo { get; }

            public int? Index { get; }
        }
    }
}
