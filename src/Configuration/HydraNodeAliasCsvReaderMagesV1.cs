/*
 * Assigns aliases to nodes already in import.Nodes and creates no objects. For each line group the
 * first line supplies the alias from its name and a referenced node. The line is skipped with a
 * SkippedAliasName report when the alias is blank, when zero or several nodes match the reference,
 * when that node already has an alias, or when another node already holds the same alias. Aliases
 * are set at once, so later lines see them: if two lines give alias P1 to nodes A and B, A
 * receives it and B's line is skipped because A now holds P1.
 */
namespace FendaVia.Influx.Hydra.Configuration
{
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.IO;
    using System.Linq;
    using FendaVia.Em2s;
    using FendaVia.Influx.Hydra.Project;
    using FendaVia.Influx.Spatial;

    public class HydraNodeAliasCsvReaderMagesV1 : HydraObjectCsvReaderMagesV1
    {
        public HydraNodeAliasCsvReaderMagesV1(IList<FileHeaderMagesV1> supportedFileHeaders, IHydraImportReportService reportingService, IHydraNormalizationService normalizationService)
            : base(supportedFileHeaders, reportingService, normalizationService)
        {
        }

        public override void Process(
            FileInfo[] files, HydraModelImport import, ProjectionSystem projection = null)
        {
            int addedAliases = 0;

            foreach (var file in files.Where(f => this.IsFileSupported(f.Name)))
            {
                var lines = this.ProcessFile<ModelNodeAliasCsvLine>(file);
                var lineGroups = this.GroupLines(lines);

                foreach (var lineGroup in lineGroups)
                {
                    ModelNodeAliasCsvLine line = lineGroup.Lines.First();

                    string alias = line.Name;

                    // Null, empty and whitespace-only names are all treated as a missing alias.
                    if (string.IsNullOrWhiteSpace(alias))
                    {
                        this.Report(
                            HydraImportReportMetric.SkippedAliasName,
                            "Alias value cannot be null.");
                        continue;
                    }

                    // Deferred query: Any, Count and First each scan import.Nodes again.
                    var candidates = import.Nodes.Where(n => n.Id == line.UpstreamNodeUniqueIdentifier);

                    if (!candidates.Any())
                    {
                        this.Report(
                            HydraImportReportMetric.SkippedAliasName,
                            $"Cannot find node '{line.UpstreamNodeUniqueIdentifier}' that match the alias '{alias}'.");
                        continue;
                    }

                    if (candidates.Count() > 1)
                    {
                        this.Report(
                            HydraImportReportMetric.SkippedAliasName,
                            "Something goes wrong multiple nodes match the ailas '" + alias + "'.");
                        continue;
                    }

                    HydraNode candidateNode = candidates.First();

                    string candidateNodeCurrentAlias = candidateNode.GetAlias();

                    // A non-null result means the node already has an alias, which is never
                    // overwritten here.
                    if (candidateNodeCurrentAlias != null)
                    {
                        this.Report(
                            HydraImportReportMetric.SkippedAliasName,
                            $"An alias has already been defined for node '{candidateNode.Id}' : '{candidateNodeCurrentAlias}'");
                        continue;
                    }

                    // SingleOrDefault throws if two or more nodes already share this alias; this
                    // reader's own checks never give one alias to two nodes.
                    HydraNode sameAliasNode = import.Nodes.SingleOrDefault(
                        n => n.GetAlias() == alias);

                    if (sameAliasNode != null)
                    {
                        this.Report(
                            HydraImportReportMetric.SkippedAliasName,
                            $"Alias '{alias}' has already been defined for node '{sameAliasNode.Id}'");
                        continue;
                    }

                    candidateNode.AddAlias(alias);
                    addedAliases++;
                }
            }

            // The total is reported once for all files together, including when it is zero.
            this.Report(HydraImportReportMetric.AliasAdded, addedAliases);
        }

        private class ModelNodeAliasCsvLine : ModelObjectBaseCsvLineMagesV1
        {
            [HydraFieldColumnLabelAttributeMagesV1("NOEUD_AMONT", true)]
            [Required]
            public string UpstreamNode { get; set; }

            public string UpstreamNodeUniqueIdentifier => this.GetReferencedUniqueIdentifierFromName(UpstreamNode, Consts.GenericNodTypeName);
        }
    }
}
