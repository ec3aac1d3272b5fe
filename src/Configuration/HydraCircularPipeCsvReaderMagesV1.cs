namespace FendaVia.Influx.Hydra.Configuration;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FendaVia.Influx.Hydra.Project;
using FendaVia.Influx.Model.Hydraulic;
using FendaVia.Influx.Spatial;

/// <summary>
/// Builds pipe links from circular (HYDRA_CI.csv) and ovoid (HYDRA_OV.csv) pipe lines. The pipe's
/// height is its diameter (CI) or HMAX (OV); roofs are the inverts plus that height, and the volume
/// is the cross-section area times the length.
/// </summary>
public class HydraCircularPipeCsvReaderMagesV1 : HydraObjectCsvReaderMagesV1
{
    public HydraCircularPipeCsvReaderMagesV1(IList<FileHeaderMagesV1> supportedFileHeaders, IHydraImportReportService reportingService, IHydraNormalizationService normalizationService)
        : base(supportedFileHeaders, reportingService, normalizationService)
    {
    }

    public override void Process(FileInfo[] files, HydraModelImport import, ProjectionSystem projection = null)
    {
        var links = new List<HydraLink>();

        foreach (var file in files.Where(f => this.IsFileSupported(f.Name)))
        {
            var lines = this.ProcessFile<ModelCircularPipeCsvLine>(file);

            foreach (var group in this.GroupLines(lines))
            {
                var line = group.Lines.First();
                var isOvoid = line.GetHydraType() == HydraType.OV;
                var height = isOvoid ? line.MaxHeight : line.Diameter;

                // Without a height the pipe has no cross-section: it is reported and not imported,
                // like a parametric pipe without section.
                if (height <= 0)
                {
                    this.Report(
                        HydraImportReportMetric.SkippedLink,
                        $"The pipe {line.UniqueIdentifier} has no valid {(isOvoid ? "HMAX" : "DIAMETRE")}.");
                    continue;
                }

                var area = isOvoid
                    ? OvoidArea(line.MaxHeight, line.SmallDiameter, line.LargeDiameter)
                    : Math.PI * line.Diameter * line.Diameter / 4;

                var link = new HydraLink
                {
                    Id = line.UniqueIdentifier,
                    UpstreamNodeId = line.UpstreamNodeUniqueIdentifier,
                    DownstreamNodeId = line.DownstreamNodeUniqueIdentifier,
                    Type = LinkType.Pipe,
                    Length = line.Length,
                    UpstreamInvert = line.UpstreamInvert,
                    DownstreamInvert = line.DownstreamInvert,
                    UpstreamRoof = Math.Round(line.UpstreamInvert + height, Consts.RoundPrecision),
                    DownstreamRoof = Math.Round(line.DownstreamInvert + height, Consts.RoundPrecision),
                    Volume = Math.Round(area * line.Length, Consts.RoundPrecision),
                };

                link.AddCommonExtendedProperties(line);
                links.Add(link);
            }
        }

        this.Report(HydraImportReportMetric.FoundLink, links.Count);
        import.Links.AddRange(links);
    }

    /// <summary>
    /// Area of an ovoid of height h: a half circle of diameter dg on top, an arc of the circle of
    /// diameter dp at the bottom, joined on each side by an arc tangent to both (its centre on the
    /// horizontal through the top circle's centre). The usual ovoid (h = 1.5 dg, dp = dg / 2) gives
    /// about 0.5105 h². Diameters that do not make such a shape give the ellipse of width dg
    /// (or 2h/3 when dg is missing) and height h.
    /// </summary>
    private static double OvoidArea(double h, double dp, double dg)
    {
        var bigRadius = dg / 2;
        var smallRadius = dp / 2;
        var centresDistance = h - bigRadius - smallRadius;

        if (bigRadius <= 0 || smallRadius <= 0 || smallRadius >= bigRadius || centresDistance <= 0)
        {
            var width = dg > 0 ? dg : 2 * h / 3;
            return Math.PI * width * h / 4;
        }

        // Radius of the side arcs, from (rho - R)² + d² = (rho - r)².
        var rho = ((bigRadius * bigRadius) + (centresDistance * centresDistance) - (smallRadius * smallRadius))
                  / (2 * (bigRadius - smallRadius));
        var topCentre = h - bigRadius;
        var tangentHeight = topCentre - (rho * centresDistance / (rho - smallRadius));

        // Half areas below the top circle's centre: bottom circle part, then side arc part.
        var bottomPart = CircleSegment(smallRadius, tangentHeight - smallRadius) + (Math.PI * smallRadius * smallRadius / 4);
        var sidePart = CircleSegment(rho, topCentre - tangentHeight) - ((rho - bigRadius) * (topCentre - tangentHeight));

        return (Math.PI * bigRadius * bigRadius / 2) + (2 * (bottomPart + sidePart));
    }

    /// <summary>
    /// Integral of sqrt(a² - s²) for s from 0 to t (|t| &lt;= a).
    /// </summary>
    private static double CircleSegment(double a, double t)
    {
        var ratio = Math.Clamp(t / a, -1, 1);
        return 0.5 * ((t * Math.Sqrt(Math.Max((a * a) - (t * t), 0))) + (a * a * Math.Asin(ratio)));
    }

    /// <summary>
    /// None of these columns is required; a missing column leaves 0. CI files carry DIAMETRE, OV
    /// files HMAX, DIAMETRE_P and DIAMETRE_G.
    /// </summary>
    private class ModelCircularPipeCsvLine : ModelLinkCsvLineMagesV1
    {
        [HydraFieldColumnLabelAttributeMagesV1("LONGUEUR")]
        public double Length { get; set; }

        [HydraFieldColumnLabelAttributeMagesV1("RADIER_AMONT")]
        public double UpstreamInvert { get; set; }

        [HydraFieldColumnLabelAttributeMagesV1("RADIER_AVAL")]
        public double DownstreamInvert { get; set; }

        [HydraFieldColumnLabelAttributeMagesV1("DIAMETRE")]
        public double Diameter { get; set; }

        [HydraFieldColumnLabelAttributeMagesV1("HMAX")]
        public double MaxHeight { get; set; }

        [HydraFieldColumnLabelAttributeMagesV1("DIAMETRE_P")]
        public double SmallDiameter { get; set; }

        [HydraFieldColumnLabelAttributeMagesV1("DIAMETRE_G")]
        public double LargeDiameter { get; set; }
    }
}
