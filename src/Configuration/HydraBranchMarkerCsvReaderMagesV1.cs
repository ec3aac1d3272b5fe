namespace FendaVia.Influx.Hydra.Configuration;

using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using FendaVia.Influx.Hydra.Project;
using FendaVia.Influx.Spatial;

/// <summary>
/// Reads branch markers (HYDRA_MRKB.csv). A marker starts a branch at its node NOEUD_AMONT; the
/// branch follows the links downstream from that node, one link at a time, and ends before a node
/// that carries another marker, at a node that is left by no link or by several links, or when it
/// comes back to a node it went through. Its LinksConfiguration holds the ids of these links.
/// </summary>
/// <remarks>
/// Only links with both end nodes are followed, so a node's overflow towards no node (DL, CLAV) does
/// not end a branch. Links must have been read before (branch readers run last).
/// </remarks>
public class HydraBranchMarkerCsvReaderMagesV1 : HydraObjectCsvReaderMagesV1
{
    public HydraBranchMarkerCsvReaderMagesV1(IList<FileHeaderMagesV1> supportedFileHeaders, IHydraImportReportService reportingService, IHydraNormalizationService normalizationService)
        : base(supportedFileHeaders, reportingService, normalizationService)
    {
    }

    public override void Process(FileInfo[] files, HydraModelImport import, ProjectionSystem projection = null)
    {
        var markers = new List<ModelBranchMarkerCsvLine>();
        foreach (var file in files.Where(f => this.IsFileSupported(f.Name)))
        {
            var lines = this.ProcessFile<ModelBranchMarkerCsvLine>(file);
            markers.AddRange(this.GroupLines(lines).Select(group => group.Lines.First()));
        }

        // Every marker ends the branches coming down to its node.
        var markerNodes = new HashSet<string>(
            markers.Select(m => m.UpstreamNodeUniqueIdentifier).Where(id => !string.IsNullOrEmpty(id)),
            StringComparer.InvariantCultureIgnoreCase);
        var outgoingLinks = import.Links
            .Where(l => !string.IsNullOrEmpty(l.UpstreamNodeId) && !string.IsNullOrEmpty(l.DownstreamNodeId))
            .ToLookup(l => l.UpstreamNodeId, StringComparer.InvariantCultureIgnoreCase);

        var branches = new List<HydraBranch>();
        foreach (var marker in markers)
        {
            if (branches.Any(b => b.Id == marker.UniqueIdentifier))
            {
                this.Report(HydraImportReportMetric.SkippedBranch, $"The branch {marker.UniqueIdentifier} is defined more than once.");
                continue;
            }

            var linkIds = FollowBranch(marker.UpstreamNodeUniqueIdentifier, outgoingLinks, markerNodes);
            if (linkIds.Count == 0)
            {
                this.Report(
                    HydraImportReportMetric.SkippedBranch,
                    $"Cannot find a single link leaving the node {marker.UpstreamNodeUniqueIdentifier} of the branch marker {marker.UniqueIdentifier}.");
                continue;
            }

            var branch = new HydraBranch
            {
                Id = marker.UniqueIdentifier,
                Name = marker.Name,
                SubModel = marker.SubModel,
            };
            linkIds.ForEach(branch.LinksConfiguration.Add);
            branch.AddCommonExtendedProperties(marker);

            branches.Add(branch);
        }

        this.Report(HydraImportReportMetric.FoundBranch, branches.Count);
        import.Branches.AddRange(branches);
    }

    private static List<string> FollowBranch(string startNode, ILookup<string, HydraLink> outgoingLinks, ISet<string> markerNodes)
    {
        var linkIds = new List<string>();
        if (string.IsNullOrEmpty(startNode))
        {
            return linkIds;
        }

        var visited = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase) { startNode };
        var node = startNode;
        while (true)
        {
            var leaving = outgoingLinks[node].ToList();
            if (leaving.Count != 1)
            {
                return linkIds;
            }

            linkIds.Add(leaving[0].Id);
            node = leaving[0].DownstreamNodeId;

            if (markerNodes.Contains(node) || !visited.Add(node))
            {
                return linkIds;
            }
        }
    }

    private class ModelBranchMarkerCsvLine : ModelObjectBaseCsvLineMagesV1
    {
        [HydraFieldColumnLabelAttributeMagesV1("NOEUD_AMONT", true)]
        [Required]
        public string UpstreamNode { get; set; }

        public string UpstreamNodeUniqueIdentifier => this.GetReferencedUniqueIdentifierFromName(this.UpstreamNode, Consts.GenericNodTypeName);
    }
}
