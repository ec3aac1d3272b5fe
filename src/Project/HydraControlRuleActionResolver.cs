/*
 * Maps a hydraulic link to the action code written into a control rule: either the default action
 * for the link, or the action for a given rule type. Both public methods first read the link's
 * hydra type, which must be present, and its regulation mode. They then switch on the hydra type,
 * and for rule actions on the rule type first. The two mode helpers differ only in which hydra
 * types must carry a mode. Any combination not listed throws InvalidOperationException naming the
 * link id.
 */
using FendaVia.Influx.Model.Hydraulic;

namespace FendaVia.Influx.Hydra.Project;

public static class HydraControlRuleActionResolver
{
    /// <summary>
    /// The mode is fetched before the switch, so an RG, RGB or DE link without a mode throws there
    /// before reaching its case. For example, DE with Discharge mode yields ZS, while RG with
    /// Discharge mode yields QREGUL.
    /// </summary>
    public static HydraControlRuleAction GetControlRuleDefaultActionCode(Link link)
    {
        HydraType linkHydraType = GetHydraType(link);
        HydraRegulationMode? linkRegulationMode = GetHydraRegulationModeForDefaultAction(link, linkHydraType);
        switch (linkHydraType)
        {
            case HydraType.CLZT:
                return HydraControlRuleAction.Z0;

            case HydraType.QD:
                return HydraControlRuleAction.QPOMP;

            case HydraType.QMP:
                return HydraControlRuleAction.FQPOMP;

            case HydraType.DE:
                // A mode value other than the three listed falls out of the inner switch and
                // reaches the throw below.
                if (linkRegulationMode is not null)
                {
                    switch (linkRegulationMode)
                    {
                        case HydraRegulationMode.NoRegulation:
                        case HydraRegulationMode.Discharge:
                            return HydraControlRuleAction.ZS;
                        case HydraRegulationMode.Elevation:
                            return HydraControlRuleAction.ZREGUL;
                    }
                }

                throw new InvalidOperationException(
                    $"Not supported regulation mode '{linkRegulationMode}' for hydra type '{linkHydraType}' (link:{link.Id})");

            // RG and RGB share this mapping; unlike DE, Discharge mode maps to QREGUL here.
            case HydraType.RG or HydraType.RGB:
                if (linkRegulationMode is not null)
                {
                    switch (linkRegulationMode)
                    {
                        case HydraRegulationMode.NoRegulation:
                            return HydraControlRuleAction.ZS;
                        case HydraRegulationMode.Elevation:
                            return HydraControlRuleAction.ZREGUL;
                        case HydraRegulationMode.Discharge:
                            return HydraControlRuleAction.QREGUL;
                    }
                }

                throw new InvalidOperationException(
                    $"Not supported regulation mode '{linkRegulationMode}' for hydra type '{linkHydraType}' (link:{link.Id})");

            // These types get ZS whatever their regulation mode.
            case HydraType.DL or HydraType.QMS or HydraType.QMV or HydraType.VA:
                return HydraControlRuleAction.ZS;
        }

        // Reached for any hydra type not matched above, since no case falls through to here.
        throw new InvalidOperationException(
            $"Control rule default action for Hydra type '{linkHydraType}' not supported (link:{link.Id})");
    }

    /// <summary>
    /// The rule type is chosen first, then the hydra type; only RG needs a regulation mode here.
    /// For example, an RG link in NoRegulation mode gives QREGUL for a Discharge rule but throws
    /// for an Elevation rule.
    /// </summary>
    public static HydraControlRuleAction GetControlRuleActionCode(Link link, ControlRuleBase rule)
    {
        HydraType linkHydraType = GetHydraType(link);
        HydraRegulationMode? linkRegulationMode = GetHydraRegulationModeForAction(link, linkHydraType);
        switch (rule.Type)
        {
            // CLZT gets Z0 and the other listed types get ZS; QD and QMP have no position action
            // and throw.
            case ControlRuleType.Position:
                switch (linkHydraType)
                {
                    case HydraType.DE or HydraType.DL or HydraType.QMV or HydraType.QMS or HydraType.RGB or HydraType.RG or HydraType.VA:
                        return HydraControlRuleAction.ZS;
                    case HydraType.CLZT:
                        return HydraControlRuleAction.Z0;
                    default:
                        throw new InvalidOperationException(
                            $"Position regulation action not supported for Hydra type '{linkHydraType}' (link:{link.Id})");
                }

            case ControlRuleType.Discharge:
                switch (linkHydraType)
                {
                    case HydraType.RGB:
                        return HydraControlRuleAction.QREGUL;
                    case HydraType.QD:
                        return HydraControlRuleAction.QPOMP;
                    // Flow regulation on RG is accepted for NoRegulation or Discharge mode, but
                    // not for Elevation.
                    case HydraType.RG:
                        if (linkRegulationMode is HydraRegulationMode.NoRegulation or HydraRegulationMode.Discharge)
                            return HydraControlRuleAction.QREGUL;
                        throw new InvalidOperationException(
                            $"Regulation mode '{linkRegulationMode}' not supported for flow regulation action (link:{link.Id})");
                    case HydraType.QMP:
                        return HydraControlRuleAction.FQPOMP;
                    default:
                        throw new InvalidOperationException(
                            $"Flow regulation action not supported for Hydra type '{linkHydraType}' (link:{link.Id})");
                }

            case ControlRuleType.Elevation:
                switch (linkHydraType)
                {
                    case HydraType.DE:
                    case HydraType.RGB:
                        return HydraControlRuleAction.ZREGUL;
                    case HydraType.QD:
                        return HydraControlRuleAction.ZPOMP;
                    // For level regulation, RG needs exactly Elevation mode; NoRegulation throws
                    // here even though it is accepted for discharge rules.
                    case HydraType.RG:
                        if (linkRegulationMode == HydraRegulationMode.Elevation)
                            return HydraControlRuleAction.ZREGUL;
                        throw new InvalidOperationException(
                            $"Regulation mode '{linkRegulationMode}' not supported for level regulation action (link:{link.Id})");
                    case HydraType.QMP:
                        return HydraControlRuleAction.DZPOMP;
                    default:
                        throw new InvalidOperationException(
                            $"Level regulation action not supported for Hydra type '{linkHydraType}' (link:{link.Id})");
                }

            // State rules map to an action only for QMP links.
            case ControlRuleType.State:
                if (linkHydraType == HydraType.QMP)
                    return HydraControlRuleAction.FQPOMP;
                throw new InvalidOperationException(
                    $"State regulation action not supported for Hydra type '{linkHydraType}' (link:{link.Id})");
        }

        // Reached only for rule types outside the four handled cases.
        throw new InvalidOperationException($"Control rule '{rule.Type}' is not supported");
    }

    /// <summary>
    /// Unwraps the nullable hydra type, failing with the link id when the type is absent.
    /// </summary>
    private static HydraType GetHydraType(Link link)
    {
        var hydraType = link.GetHydraType();
        if (!hydraType.HasValue)
        {
            throw new InvalidOperationException($"Hydra type was not imported for '{link.Id}'.");
        }

        return hydraType.Value;
    }

    /// <summary>
    /// Returns the mode, possibly null; it is required only for RG, RGB and DE, whose
    /// default-action cases depend on it.
    /// </summary>
    private static HydraRegulationMode? GetHydraRegulationModeForDefaultAction(Link link, HydraType type)
    {
        var linkRegulationMode = link.GetRegulationMode();
        if (type is HydraType.RG or HydraType.RGB or HydraType.DE)
        {
            if (linkRegulationMode is null)
            {
                throw new InvalidOperationException($"Regulation mode not found for link '{link.Id}' (type:'{type}')");
            }
        }

        return linkRegulationMode;
    }

    /// <summary>
    /// Requires a mode only for RG, the one type whose rule action depends on it; for other types a
    /// null mode is passed through.
    /// </summary>
    private static HydraRegulationMode? GetHydraRegulationModeForAction(Link link, HydraType type)
    {
        var linkRegulationMode = link.GetRegulationMode();
        if (type is HydraType.RG)
        {
            if (linkRegulationMode is null)
            {
                throw new InvalidOperationException($"Regulation mode not found for link '{link.Id}' (type:'{type}')");
            }
        }

        return linkRegulationMode;
    }
}
