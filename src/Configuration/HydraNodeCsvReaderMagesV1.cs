/*
 * Turns each supported node CSV file into HydraNode objects and appends them to the import's node
 * list. The nested row type declares the coordinate and elevation columns, and the base reader
 * parses and validates each row into it. Rows are then grouped by identifier, and only the first
 * row of each group becomes a node. Positions are converted from the file's planar coordinates
 * through the supplied projection. Grouping happens per file, so an identifier repeated in two
 * files yields two nodes.
 */
using System.ComponentModel.DataAnnotations;
using System.Linq;
using FendaVia.Em2s;
using FendaVia.Influx.Hydra.Project;
using FendaVia.Influx.Model.Hydraulic;
using FendaVia.Influx.Spatial;

namespace FendaVia.Influx.Hydra.Configuration
{
    public class HydraNodeCsvReaderMagesV1 : HydraObjectCsvReaderMagesV1
    {
        /// <summary>
        /// All three columns carry Required, so a header lacking any of them makes the base reader
        /// reject every row of that file.
        /// </summary>
        private class ModelNodeCsvLine : ModelObjectBaseCsvLineMagesV1
        {
            [HydraFieldColumnLabelAttributeMagesV1("LAMBERTX", false)]
            [Required]
            public double HorizontalValue { get; set; }

            [HydraFieldColumnLabelAttributeMagesV1("LAMBERTY", false)]
            [Required]
            public double VerticalValue { get; set; }

            [HydraFieldColumnLabelAttributeMagesV1("TERRAIN", false)]
            [Required]
            public double GroundElevation { get; set; }
        }

        public HydraNodeCsvReaderMagesV1(IList<FileHeaderMagesV1> supportedFileHeaders, IHydraImportReportService reportingService, IHydraNormalizationService normalizationService) : base(supportedFileHeaders, reportingService, normalizationService)
        {
        }

        public override void Process(System.IO.FileInfo[] files, HydraModelImport import,
            ProjectionSystem projection = null)
        {
            // The projection is optional in the base signature but is needed here for the
            // coordinate conversion, so a missing one stops this step before any file is read.
            if (projection == null)
            {
                throw new System.InvalidOperationException("Projection system cannot be null");
            }

            List<HydraNode> nodes = new List<HydraNode>();
            foreach (System.IO.FileInfo file in files.Where(f => IsFileSupported(f.Name)))
            {
                IList<ModelNodeCsvLine>
                    modelNodeLines = ProcessFile<ModelNodeCsvLine>(file);
                IList<HydraObjectCsvLineGroupMagesV1<ModelNodeCsvLine>>
                    nodeLinesGroup = GroupLines(modelNodeLines);
                foreach (HydraObjectCsvLineGroupMagesV1<ModelNodeCsvLine> lineGroup in nodeLinesGroup)
                {
                    ModelNodeCsvLine line = lineGroup.Lines.First();
                    Location projectedPosition =
                        projection.ConvertToWgs(line.HorizontalValue, line.VerticalValue);
                    
                    HydraNode node = new HydraNode()
                    {
                        Id = line.UniqueIdentifier,
                        Name = line.Name,
                        Type = NodeType.Unknown,
                        GroundElevation = line.GroundElevation,
                        Location = projectedPosition,
                        SubModel = line.SubModel,
                    };
                    node.AddCommonExtendedProperties( line);
                    
                    nodes.Add(node);
                }
            }

            // The count covers every file handled in this call, not each file separately.
            Report(HydraImportReportMetric.FoundNode, nodes.Count);
            import.Nodes.AddRange(nodes);
        }
    }
}
