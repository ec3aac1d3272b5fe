/*
 * Builds one section per line group from supported CSV files and appends all of them to
 * import.Sections. No count is reported. Each section's name, invert and sub-model come from the
 * group line with the highest NO_ORDRE value.
 */
using FendaVia.Em2s;
using FendaVia.Influx.Hydra.Project;
using FendaVia.Influx.Spatial;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace FendaVia.Influx.Hydra.Configuration
{
    public class HydraSectionCsvReaderMagesV1 : HydraObjectCsvReaderMagesV1
    {
        public HydraSectionCsvReaderMagesV1(IList<FileHeaderMagesV1> supportedFileHeaders, IHydraImportReportService reportingService, IHydraNormalizationService normalizationService)
            : base(supportedFileHeaders, reportingService, normalizationService)
        {
        }

        public override void Process(FileInfo[] files, HydraModelImport import, ProjectionSystem projection = null)
        {
            List<HydraSection> sections = new List<HydraSection>();

            foreach (FileInfo file in files.Where(f => IsFileSupported(f.Name)))
            {
                IList<ModelSectionCsvLine> lines = ProcessFile<ModelSectionCsvLine>(file);

                foreach (HydraObjectCsvLineGroupMagesV1<ModelSectionCsvLine> groupedLines in GroupLines(lines))
                {
                    // Picks the line with the largest Index, e.g. indices 1, 3, 2 select the line
                    // with 3. OrderBy is stable, so when indices tie, the tied line that comes
                    // last in file order wins.
                    var lastline = groupedLines.Lines.OrderBy(l => l.Index).Last();

                    HydraSection section = new HydraSection
                    {
                        Id = lastline.Name,
                        Invert = lastline.Invert,
                        SubModel = lastline.SubModel,
                    };

                    sections.Add(section);
                }
            }

            import.Sections.AddRange(sections);
        }

        /// <summary>
        /// Index is read as an int, so NO_ORDRE is the ordering key used to choose the
        /// representative line.
        /// </summary>
        private class ModelSectionCsvLine : ModelObjectBaseCsvLineMagesV1
        {
            [HydraFieldColumnLabelAttributeMagesV1("RADIER")]
            public double Invert { get; set; }

            [HydraFieldColumnLabelAttributeMagesV1("NO_ORDRE")]
            public int Index { get; set; }
        }
    }
}
