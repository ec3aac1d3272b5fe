/*
 * Reads section CSV rows into HydraSection entries. Each group of rows from a supported file
 * becomes one section carrying an identifier, an invert and a sub-model, and all sections are
 * appended to the import's sections. No found-count is reported for sections.
 */
using System.ComponentModel.DataAnnotations;
using FendaVia.Em2s;
using FendaVia.Influx.Hydra.Project;
using FendaVia.Influx.Spatial;

namespace FendaVia.Influx.Hydra.Configuration;

public class HydraSectionCsvReader : HydraObjectCsvReader
{
    public HydraSectionCsvReader(IList<FileHeader> supportedFileHeaders,
        IHydraImportReportService reportingService,
        IHydraNormalizationService normalizationService) 
        : base(supportedFileHeaders, reportingService, normalizationService)
    {
    }

    public override void Process(FileInfo[] files, HydraModelImport import, ProjectionSystem? projection = null)
    {
        var sections = new List<HydraSection>();
        foreach (var file in files.Where(f => IsFileSupported(f.Name)))
        {
            var lines = ProcessFile<ModelSectionCsvLine>(file);
            var groups = GroupLines(lines);
            foreach (var group in groups)
            {
                // The last row of the group supplies the values, so a later row overrides earlier
                // ones in the same group. The Id is the raw Name, not a unique identifier derived
                // from it.
                var line = group.Lines.Last();
                var section = new HydraSection
                {
                    Id = line.Name,
                    Invert = line.Invert,
                    SubModel = line.SubModel
                };

                sections.Add(section);
            }
        }

        import.Sections.AddRange(sections);
    }

    #region Nested type: CsvLine

    /// <summary>
    /// The column labelled "Hauteur (m)" is stored in Invert. SubModel is not declared here and
    /// comes from the base row type.
    /// </summary>
    private class ModelSectionCsvLine : ModelObjectBaseCsvLine
    {
        // Identifiant
        [HydraFieldColumnLabel("Identifiant", true)]
        [Required]
        public override string Name { get; set; }

        // Hauteur (m)
        [HydraFieldColumnLabel("Hauteur (m)", false)]
        public double Invert { get; set; }
    }

    #endregion
}
