/*
 * Output of a conversion: the rule text, plus a list of regulated links created empty and filled
 * through the getter-only property.
 */
using FendaVia.Influx.Model.Hydraulic;
using System.Collections.Generic;

namespace FendaVia.Influx.Hydra.Project;

public class HydraControlRulesConversionResult
{
    public HydraControlRulesConversionResult()
    {
        RegulatedLinks = new List<Link>();
    }

    public string ControlRulesString { get; set; }

    public IList<Link> RegulatedLinks { get; }
}
