namespace FendaVia.Influx.Hydra.Configuration;

using System.ComponentModel.DataAnnotations;

/// <summary>
/// MagesV1 valve row: a link row plus the action mode, invert and width. The roof (VOUTE) or the
/// maximum opening (OUV_MAXI) is added by the reader's own row type.
/// </summary>
public class ModelValveCsvLineMagesV1 : ModelLinkCsvLineMagesV1
{
    /// <summary>
    /// Action mode "1" or "2", parsed by HydraValveTypeParserMagesV1.
    /// </summary>
    [HydraFieldColumnLabelAttributeMagesV1("OUV_VANNE_ACTION")]
    [Required]
    public string Type { get; set; }

    [HydraFieldColumnLabelAttributeMagesV1("RADIER")]
    [Required]
    public double InvertElevation { get; set; }

    /// <summary>
    /// Not required: HYDRA_VA.csv has no LARGEUR column, and the width stays 0 there.
    /// </summary>
    [HydraFieldColumnLabelAttributeMagesV1("LARGEUR")]
    public double Width { get; set; }
}
