/*
 * Extends the link CSV row with valve columns: width, invert and roof elevations, and a mode
 * string. All of these columns except width are marked Required.
 */
using System.ComponentModel.DataAnnotations;
using FendaVia.Influx.Configuration;
using FendaVia.Influx.Hydra;

namespace FendaVia.Influx.Hydra.Configuration
{
    public class ModelValveCsvLine : ModelLinkCsvLine
    {
        [HydraFieldColumnLabel("Largeur vanne", false)]
        public double Width { get; set; }

        [HydraFieldColumnLabel("Z radier", false)]
        [Required]
        public double InvertElevation { get; set; }

        [HydraFieldColumnLabel("Z voute", false)]
        [Required]
        public double RoofElevation { get; set; }

        [HydraFieldColumnLabel("I mode", false)]
        [Required]
        public string Type { get; set; }
    }
}
