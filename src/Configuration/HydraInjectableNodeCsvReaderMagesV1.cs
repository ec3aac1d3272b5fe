/*
 * Creates observation nodes from the injectable-node files by attaching each line to a node
 * already in import.Nodes. For each line group only the first line is used: its NOEUD_AMONT
 * reference is turned into a node identifier and matched against existing nodes. Lines matching
 * several nodes or none are reported as skipped, and a match carrying the line's own identifier is
 * dropped silently. Otherwise a new node takes the ground elevation and location of the matched
 * node with its own identifier, name and sub-model. New nodes join import.Nodes only after every
 * file is read, so lines in one run cannot reference each other.
 */
namespace FendaVia.Influx.Hydra.Configuration
{
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.IO;
    using System.Linq;
    using FendaVia.Em2s;
    using FendaVia.Influx.Hydra.Project;
    using FendaVia.Influx.Model.Hydraulic;
    using FendaVia.Influx.Spatial;

    public class HydraInjectableNodeCsvReaderMagesV1 : HydraObjectCsvReaderMagesV1
    {
        public HydraInjectableNodeCsvReaderMagesV1(IList<FileHeaderMagesV1> supportedFileHeaders, IHydraImportReportService reportingService, IHydraNormalizationService normalizationService)
            : base(supportedFileHeaders, reportingService, normalizationService)
        {
        }

        public override void Process(
            FileInfo[] files, HydraModelImport import, ProjectionSystem projection = null)
        {
            var importedNodes = new List<HydraNode>();

            foreach (var file in files.Where(f => this.IsFileSupported(f.Name)))
            {
                var lines = this.ProcessFile<ModelInjectableNodeCsvLine>(file);
                var lineGroups = this.GroupLines(lines);

                foreach (var lineGroup in lineGroups)
                {
                    ModelInjectableNodeCsvLine line = lineGroup.Lines.First();

                    // A line whose referenced id is shared by two imported nodes is reported and
                    // skipped.
                    var sameIdNodes = import.Nodes.Where(n => n.Id == line.UpstreamNodeUniqueIdentifier).ToList();
                    if (sameIdNodes.Count > 1)
                    {
                        this.Report(
                            HydraImportReportMetric.SkippedInjectableNode,
                            $"Several nodes {line.UpstreamNodeUniqueIdentifier} match the injectable node {line.UniqueIdentifier}.");
                        continue;
                    }

                    // The list now holds zero or one node, so SingleOrDefault cannot throw here.
                    HydraNode sameIdNode = sameIdNodes.SingleOrDefault();

                    if (sameIdNode == null)
                    {
                        this.Report(
                            HydraImportReportMetric.SkippedInjectableNode,
                            $"Cannot find node {line.UpstreamNodeUniqueIdentifier} that match the injectable node {line.UniqueIdentifier}.");
                        continue;
                    }

                    // When the referenced node already carries this line's identifier, adding a
                    // node would repeat that id, so the line is skipped without a report.
                    if (sameIdNode.Id == line.UniqueIdentifier)
                    {
                        continue;
                    }

                    var node = new HydraNode
                    {
                        Id = line.UniqueIdentifier,
                        Name = line.Name,
                        Type = NodeType.NodeObservation,
                        GroundElevation = sameIdNode.GroundElevation,
                        Location = sameIdNode.Location,
                        SubModel = line.SubModel,
                    };

                    node.AddCommonExtendedProperties(line);

                    importedNodes.Add(node);
                }
            }

            // FoundNode counts only the nodes created here, not the skipped lines.
            this.Report(HydraImportReportMetric.FoundNode, importedNodes.Count);
            import.Nodes.AddRange(importedNodes);
        }

        private class ModelInjectableNodeCsvLine : ModelObjectBaseCsvLineMagesV1
        {
            /// <summary>
            /// The second argument turns on normalization for this column.
            /// </summary>
            [HydraFieldColumnLabelAttributeMagesV1("NOEUD_AMONT", true)]
            [Required]
            public string UpstreamNode { get; set; }

            public string UpstreamNodeUniqueIdentifier => this.GetReferencedUniqueIdentifierFromName(UpstreamNode, Consts.GenericNodTypeName);
        }
    }
}
