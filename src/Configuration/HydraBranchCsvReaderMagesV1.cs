namespace FendaVia.Influx.Hydra.Configuration;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using FendaVia.Influx.Hydra.Project;
using FendaVia.Influx.Spatial;

/// <summary>
/// Reads branches (HYDRA_BRN.csv): the rows of a branch (same MODELE, ELEMENT and NOM), in INDEX
/// order, name its links by OUVRAGE (the link's NOM) and TYPE (the link's ELEMENT, e.g. CI). The
/// branch's LinksConfiguration holds the ids of these links, each once; rows with no OUVRAGE add
/// nothing.
/// </summary>
/// <remarks>
/// A link must have been read before (branch readers run last); a named link that was not read is
/// left out and traced. With an empty TYPE the link is looked up by name in the branch's sub-model,
/// and taken only when one link has that name. A branch with no link left is reported as skipped.
/// When a branch marker of the same sub-model and name was read before, the listed links replace
/// the links found from the marker instead of making a second branch.
/// </remarks>
public class HydraBranchCsvReaderMagesV1 : HydraObjectCsvReaderMagesV1
{
    private static readonly System.Diagnostics.TraceSource Trace = Consts.CreateTraceSource();

    public HydraBranchCsvReaderMagesV1(IList<FileHeaderMagesV1> supportedFileHeaders, IHydraImportReportService reportingService, IHydraNormalizationService normalizationService)
        : base(supportedFileHeaders, reportingService, normalizationService)
    {
    }

    public override void Process(FileInfo[] files, HydraModelImport import, ProjectionSystem projection = null)
    {
        var branches = new List<HydraBranch>();
        foreach (var file in files.Where(f => this.IsFileSupported(f.Name)))
        {
            var lines = this.ProcessFile<ModelBranchCsvLine>(file);
            foreach (var group in this.GroupLines(lines))
            {
                var line = group.Lines.First();
                if (branches.Any(b => b.Id == line.UniqueIdentifier))
                {
                    this.Report(HydraImportReportMetric.SkippedBranch, $"The branch {line.UniqueIdentifier} is defined more than once.");
                    continue;
                }

                var linkIds = group.Lines
                    .Select((row, position) => (row, position))
                    .OrderBy(x => ParseIndex(x.row.Index))
                    .ThenBy(x => x.position)
                    .Select(x => this.FindLinkId(x.row, import))
                    .Where(id => id != null)
                    .Distinct(StringComparer.InvariantCultureIgnoreCase)
                    .ToList();

                if (linkIds.Count == 0)
                {
                    this.Report(HydraImportReportMetric.SkippedBranch, $"Cannot find any link of the branch {line.UniqueIdentifier}.");
                    continue;
                }

                var markerBranch = import.Branches.FirstOrDefault(b =>
                    string.Equals(b.SubModel, line.SubModel, StringComparison.InvariantCultureIgnoreCase)
                    && string.Equals(b.Name, line.Name, StringComparison.InvariantCultureIgnoreCase));
                if (markerBranch != null)
                {
                    markerBranch.LinksConfiguration.Clear();
                    linkIds.ForEach(markerBranch.LinksConfiguration.Add);
                    continue;
                }

                var branch = new HydraBranch
                {
                    Id = line.UniqueIdentifier,
                    Name = line.Name,
                    SubModel = line.SubModel,
                };
                linkIds.ForEach(branch.LinksConfiguration.Add);
                branch.AddCommonExtendedProperties(line);

                branches.Add(branch);
            }
        }

        // Branches completed from a marker were counted by the marker reader.
        this.Report(HydraImportReportMetric.FoundBranch, branches.Count);
        import.Branches.AddRange(branches);
    }

    /// <summary>
    /// A missing or unreadable INDEX sorts after the numbered rows, in file order.
    /// </summary>
    private static int ParseIndex(string index)
    {
        return int.TryParse(index, NumberStyles.Integer, CultureInfo.InvariantCulture, out var value) ? value : int.MaxValue;
    }

    private string FindLinkId(ModelBranchCsvLine row, HydraModelImport import)
    {
        if (string.IsNullOrWhiteSpace(row.Structure))
        {
            return null;
        }

        var structure = row.Structure.Trim();
        HydraLink link;
        if (string.IsNullOrWhiteSpace(row.StructureType))
        {
            var sameName = import.Links
                .Where(l => string.Equals(l.GetSubModel(), row.SubModel, StringComparison.InvariantCultureIgnoreCase)
                    && string.Equals(l.GetName(), structure, StringComparison.InvariantCultureIgnoreCase))
                .Take(2)
                .ToList();
            link = sameName.Count == 1 ? sameName[0] : null;
        }
        else
        {
            // The id is built as the link readers build it: sub-model, element type, name.
            var type = Enum.GetNames<HydraType>()
                .FirstOrDefault(n => n != nameof(HydraType.Unknown) && n.Equals(row.StructureType.Trim(), StringComparison.InvariantCultureIgnoreCase));
            link = type == null
                ? null
                : import.Links.FirstOrDefault(l => string.Equals(l.Id, $"{row.SubModel}_{type}_{structure}", StringComparison.InvariantCultureIgnoreCase));
        }

        if (link == null)
        {
            Trace.TraceWarning($"Branch {row.UniqueIdentifier}: cannot find the link {row.StructureType} {structure}.");
        }

        return link?.Id;
    }

    private class ModelBranchCsvLine : ModelObjectBaseCsvLineMagesV1
    {
        /// <summary>
        /// Read as text so that a blank cell does not reject the row.
        /// </summary>
        [HydraFieldColumnLabelAttributeMagesV1("INDEX")]
        public string Index { get; set; }

        /// <summary>
        /// NOM of the link, normalized like link names.
        /// </summary>
        [HydraFieldColumnLabelAttributeMagesV1("OUVRAGE", true)]
        public string Structure { get; set; }

        /// <summary>
        /// ELEMENT of the link (CI, OV, PF, QMV...).
        /// </summary>
        [HydraFieldColumnLabelAttributeMagesV1("TYPE")]
        public string StructureType { get; set; }
    }
}
