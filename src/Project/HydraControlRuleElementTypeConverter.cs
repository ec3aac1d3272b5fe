/*
 * Produces the element type keyword for a link in control rule text. It uses the enum member name,
 * except that QD becomes QDP, DL becomes QDL1, and RG is split by regulation mode into RGZ
 * (NoRegulation or Elevation) or RGQ (Discharge). It throws when the type is missing, or for RG
 * when the mode is missing or unlisted.
 */
using FendaVia.Influx.Model.Hydraulic;

namespace FendaVia.Influx.Hydra.Project;

public static class HydraControlRuleElementTypeConverter
{
    public static string GetControlRuleElementType(Link element)
    {
        var type = element.GetHydraType();
        if (type is null)
        {
            throw new InvalidOperationException($"Hydra type is missing for element {element.Id}.");
        }

        // The "G" format gives the member name, so for example CLZT is written as "CLZT" unless a
        // case below replaces it.
        var hydraTypeString = type.Value.ToString("G");
        switch (type)
        {
            case HydraType.QD:
                hydraTypeString = "QDP";
                break;
            case HydraType.DL:
                hydraTypeString = "QDL1";
                break;
            case HydraType.RG:
                var regulationMode = element.GetRegulationMode();
                if (regulationMode is null)
                {
                    throw new InvalidOperationException($"Regulation mode is missing for element {element.Id}.");
                }

                if (regulationMode is HydraRegulationMode.NoRegulation or HydraRegulationMode.Elevation)
                {
                    hydraTypeString = "RGZ";
                }
                else if (regulationMode == HydraRegulationMode.Discharge)
                {
                    hydraTypeString = "RGQ";
                }
                else
                {
                    throw new InvalidOperationException($"Regulation mode {regulationMode.Value.ToString("G")} is not supported.");
                }

                break;
        }

        return hydraTypeString;
    }
}
