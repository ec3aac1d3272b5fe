namespace FendaVia.Influx.Hydra.Configuration;

using System.ComponentModel.DataAnnotations;

/// <summary>
/// MagesV1 regulated valve row (RG, RGB): a valve row plus its regulation mode.
/// </summary>
public class ModelRegulatedValveCsvLineMagesV1 : ModelValveCsvLineMagesV1
{
    /// <summary>
    /// Regulation mode "0", "1" or "2", parsed by HydraRegulationModeParser.
    /// </summary>
    [HydraFieldColumnLabelAttributeMagesV1("NUM_MODE_REGUL")]
    [Required]
    public string RegulationMode { get; set; }
}
