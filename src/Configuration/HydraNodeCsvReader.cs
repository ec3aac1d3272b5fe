/*
 * Turns rows of the supported node CSV files into junction nodes and appends them to the import.
 * For each supported file, the base reader parses the rows into ModelNodeCsvLine objects and
 * groups them by unique identifier. Only the first row of each group becomes a HydraNode, so later
 * rows with the same identifier are dropped without a report. X and Y are converted to WGS
 * coordinates through the projection system, which is required. The total is reported once, after
 * all files are read.
 */
namespace FendaVia.Influx.Hydra.Configuration;

using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using FendaVia.Em2s;
using FendaVia.Influx.Hydra.Project;
using FendaVia.Influx.Model.Hydraulic;
using FendaVia.Influx.Spatial;

public class HydraNodeCsvReader : HydraObjectCsvReader
{
    public HydraNodeCsvReader(IList<FileHeader> supportedFileHeaders, IHydraImportReportService reportingService, IHydraNormalizationService normalizationService)
        : base(supportedFileHeaders, reportingService, normalizationService)
    {
    }

    public override void Process(FileInfo[] files, HydraModelImport import, ProjectionSystem? projection = null)
    {
        // Every node location needs the projection, so the reader fails before opening any file
        // rather than partway through.
        if (projection == null)
        {
            throw new InvalidOperationException("Projection system cannot be null");
        }

        var nodes = new List<HydraNode>();
        foreach (var file in files.Where(f => this.IsFileSupported(f.Name)))
        {
            var lines = this.ProcessFile<ModelNodeCsvLine>(file);
            var groupedLines = this.GroupLines(lines);

            foreach (var group in groupedLines)
            {
                var line = group.Lines.First(); // There should not be many lines here
                // Element is cut to its first three characters, so "ABCDE" becomes "ABC"; shorter
                // values are left as they are. The parsed line is changed here, before it is
                // passed to AddCommonExtendedProperties.
                if (line.Element.Length > 3)
                {
                    line.Element = line.Element[..3];
                }
                // X goes in as the horizontal value and Y as the vertical value.
                var location = projection.ConvertToWgs(line.HorizontalValue, line.VerticalValue);
                var node = new HydraNode
                {
                    Id = line.UniqueIdentifier,
                    Name = line.Name,
                    Type = NodeType.Junction, // junction
                    GroundElevation = line.GroundElevation,
                    Location = location,
                    SubModel = line.SubModel,
                };
                node.AddCommonExtendedProperties(line);
                nodes.Add(node);
            }
        }

        // The count covers the nodes from all files together.
        this.Report(HydraImportReportMetric.FoundNode, nodes.Count);
        import.Nodes.AddRange(nodes);
    }

    private class ModelNodeCsvLine : ModelObjectBaseCsvLine
    {
        /// <summary>
        /// This override binds Name to the "Identifiant" column and makes it required, so a file
        /// without that column has all its rows rejected.
        /// </summary>
        [HydraFieldColumnLabel("Identifiant", true)]
        [Required]
        public override string Name { get; set; } = null!;

        [HydraFieldColumnLabel("X")]
        [Required]
        public double HorizontalValue { get; set; }

        [HydraFieldColumnLabel("Y")]
        [Required]
        public double VerticalValue { get; set; }

        [HydraFieldColumnLabel("Z terrain")]
        [Required]
        public double GroundElevation { get; set; }
    }
}
