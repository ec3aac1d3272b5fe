namespace FendaVia.Influx.Hydra.Configuration;

using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using FendaVia.Influx.Hydra.Project;
using FendaVia.Influx.Spatial;

/// <summary>
/// Reads catchment exports (HYDRA_BV.csv) into HydraCatchment records, one per distinct identifier in
/// each supported file, located at their outlet coordinates converted to WGS.
/// </summary>
public class HydraCatchmentCsvReaderMagesV1 : HydraObjectCsvReaderMagesV1
{
    public HydraCatchmentCsvReaderMagesV1(IList<FileHeaderMagesV1> supportedFileHeaders, IHydraImportReportService reportingService, IHydraNormalizationService normalizationService)
        : base(supportedFileHeaders, reportingService, normalizationService)
    {
    }

    public override void Process(FileInfo[] files, HydraModelImport import, ProjectionSystem projection = null)
    {
        // Every catchment position goes through the projection, so a missing projection fails the
        // whole call before any file is read.
        if (projection == null)
        {
            throw new InvalidOperationException("Projection system cannot be null");
        }

        var catchments = new List<HydraCatchment>();
        foreach (var file in files.Where(f => this.IsFileSupported(f.Name)))
        {
            var lines = this.ProcessFile<ModelCatchmentCsvLine>(file);
            foreach (var group in this.GroupLines(lines))
            {
                // Lines sharing an identifier are collapsed to the first one.
                var line = group.Lines.First();
                var catchment = new HydraCatchment
                {
                    Id = line.UniqueIdentifier,
                    Name = line.Name,
                    SubModel = line.SubModel,
                    Location = projection.ConvertToWgs(line.HorizontalValue, line.VerticalValue),
                };

                // Name and sub-model are what the rain writers need for each catchment.
                catchment.AddCommonExtendedProperties(line);
                catchments.Add(catchment);
            }
        }

        this.Report(HydraImportReportMetric.FoundCatchment, catchments.Count);
        import.Catchments.AddRange(catchments);
    }

    private class ModelCatchmentCsvLine : ModelObjectBaseCsvLineMagesV1
    {
        [HydraFieldColumnLabelAttributeMagesV1("LAMBERTX_AMONT")]
        [Required]
        public double HorizontalValue { get; set; }

        [HydraFieldColumnLabelAttributeMagesV1("LAMBERTY_AMONT")]
        [Required]
        public double VerticalValue { get; set; }
    }
}
