/*
 * Turns one control rule's raw value into the number written for a link's regulation. Flow limits
 * on pumps of HydraType QMP become a fraction of the pump's maximum flow. Position rules either
 * keep their value or, when the model control rule entity marks it as an opening percentage,
 * become an elevation between the link's invert and roof according to the clearing mode. Whether
 * the entity's hindcast or forecast forcing rule decides this depends on the rule's start time
 * against the time of forecast. A flow or position that cannot be worked out raises an
 * InvalidOperationException rather than falling back to a default.
 */
using FendaVia.Em2s;
using FendaVia.Influx.Hydra.Entities;
using FendaVia.Influx.Model.Hydraulic;
using System;

namespace FendaVia.Influx.Hydra.Project
{
    public static class HydraControlRuleValueConverter
    {
        /// <summary>
        /// Rule types other than FlowLimit and Position return controlRule.Value unchanged, and
        /// hydraType is only consulted for flow limits.
        /// </summary>
        public static double GetRegulationValue(DateTime timeOfForecast, Link link, ControlRuleBase controlRule, ModelControlRuleBase controlRuleEntity, HydraType? hydraType)
        {
            double value = controlRule.Value;

            switch (controlRule.Type)
            {
                case ControlRuleType.FlowLimit:
                    value = ApplyMaxFlow(link, value, hydraType);
                    break;
                case ControlRuleType.Position:
                    value = ConvertPositionValue(timeOfForecast, link, controlRule, controlRuleEntity, value);
                    break;
            }

            return value;
        }

        /// <summary>
        /// Example: a value of 30 on a QMP pump whose maximum flow is 120 returns 0.25. Other link
        /// types or HydraTypes keep the value as an absolute flow. A missing or zero maximum flow
        /// throws instead of dividing.
        /// </summary>
        private static double ApplyMaxFlow(Link link, double value, HydraType? hydraType)
        {
            if (link.Type == LinkType.Pump && hydraType == HydraType.QMP)
            {
                var maxFlow = link.GetPumpMaxFlow();
                if (maxFlow == null || maxFlow == 0)
                {
                    throw new InvalidOperationException($"Unable to calculate fraction of total flow '{link.Id}'.");
                }

                return (double)(value / maxFlow);
            }

            return value;
        }

        private static double ConvertPositionValue(DateTime timeOfForecast, Link link, ControlRuleBase controlRule, ModelControlRuleBase controlRuleEntity, double value)
        {
            // External rules skip the entity lookup and are taken as already in final units. For
            // the rest, a null from the conversion (no usable roof, invert or clearing mode)
            // becomes the exception below.
            var convertedValue = controlRule.IsExternal() ? value : ConvertAquadvancedControlRulePositionValue(timeOfForecast, link, controlRule, controlRuleEntity, value);

            if (convertedValue == null)
            {
                throw new InvalidOperationException($"Unable to calculate link opening for element '{link.Id}'.");
            }

            return (double)convertedValue;
        }

        /// <summary>
        /// The absolute-position check runs before the percentage check. When the selected forcing
        /// rule is neither kind the method throws, so a new forcing rule type has to be handled
        /// here.
        /// </summary>
        private static double? ConvertAquadvancedControlRulePositionValue(DateTime timeOfForecast, Link link, ControlRuleBase controlRule, ModelControlRuleBase controlRuleEntity, double value)
        {
            if (controlRuleEntity == null)
            {
                throw new InvalidOperationException($"[Dynamic control rules] Something goes wrong, control rule entity is missing for element '{link.Id}'.");
            }
            if (IsValueAnAbsolutePosition(timeOfForecast, controlRule.StartTime, controlRuleEntity))
            {
                return value;
            }
            if (IsValueAnOpeningPercentage(timeOfForecast, controlRule.StartTime, controlRuleEntity))
            {
                switch (link.Type)
                {
                    case LinkType.Valve:
                        return ConvertValveOpeningPercentageToPositionInMeterNgf(link, value);
                    case LinkType.Weir:
                        return ConvertWeirOpeningPercentageToPositionInMeterNgf(link, value);
                    default:
                        // Return value as is for regulated links types whom setPoint values are in % (linear regulation)
                        return value;
                }
            }

            throw new InvalidOperationException($"[Dynamic control rules] Unexpected dynamic control rule '{controlRuleEntity.Id}' input for element '{link.Id}'.");
        }

        /// <summary>
        /// A rule starting strictly before the time of forecast is read against the hindcast
        /// forcing rule, and one starting at or after it against the forecast forcing rule.
        /// IsValueAnAbsolutePosition uses the same split, so both checks look at the same forcing
        /// rule.
        /// </summary>
        private static bool IsValueAnOpeningPercentage(DateTime timeOfForecast, DateTime controlRuleStartTime, ModelControlRuleBase controlRuleEntity)
        {
            return controlRuleStartTime < timeOfForecast
                ? controlRuleEntity.HindcastForcingRule is OpeningPercentageForcingRule
                : controlRuleEntity.ForecastForcingRule is OpeningPercentageForcingRule;
        }

        private static bool IsValueAnAbsolutePosition(DateTime timeOfForecast, DateTime controlRuleStartTime, ModelControlRuleBase controlRuleEntity)
        {
            return controlRuleStartTime < timeOfForecast
                    ? controlRuleEntity.HindcastForcingRule is AbsolutePositionForcingRule
                    : controlRuleEntity.ForecastForcingRule is AbsolutePositionForcingRule;
        }

        /// <summary>
        /// Valves take the clearing mode from the link, so a valve without one throws in
        /// GetClearingMode.
        /// </summary>
        private static double? ConvertValveOpeningPercentageToPositionInMeterNgf(Link link, double openingPercentage)
        {
            return ConvertOpeningPercentageToPositionInMeterNgf(link, openingPercentage, GetClearingMode(link));
        }

        /// <summary>
        /// Weirs are always treated as downward clearing, without reading any clearing mode from
        /// the link.
        /// </summary>
        private static double? ConvertWeirOpeningPercentageToPositionInMeterNgf(Link link, double openingPercentage)
        {
            return ConvertOpeningPercentageToPositionInMeterNgf(link, openingPercentage, ClearingMode.DownwardClearing);
        }

        /// <summary>
        /// Percentages are fractions where 1 is fully open. Values at or past either end are
        /// handled before roof and invert are validated, so 1.5 behaves like 1 and -0.2 like 0. In
        /// between, with roof 12 and invert 10 (height 2), 0.4 gives 12 - 0.8 = 11.2 for downward
        /// clearing and 10 + 0.8 = 10.8 for upward clearing. A missing elevation, a non-positive
        /// height or an Unknown mode returns null.
        /// </summary>
        private static double? ConvertOpeningPercentageToPositionInMeterNgf(Link link, double openingPercentage, ClearingMode clearingMode)
        {
            ValidationHelper.IsNotNull(link);

            // The HydraType is required here even though only the fully closed case reads it.
            var hydraType = link.GetHydraType();
            if (hydraType == null)
            {
                throw new InvalidOperationException("Hydra hydraType is missing for element " + link.Id + ".");
            }
            var roof = link.GetRoofElevation();
            var invert = link.GetInvertElevation();

            if (openingPercentage >= 1)
            {
                return GetPositionOnOpeningPercentageMax(clearingMode, roof, invert);
            }

            if (openingPercentage <= 0)
            {
                return GetPositionOnOpeningPercentageMin(hydraType, clearingMode, roof, invert);
            }

            if (roof != null && invert != null && roof - invert > 0 && clearingMode != ClearingMode.Unknown)
            {
                double height = (double)roof - (double)invert;
                switch (clearingMode)
                {
                    default:
                        return null;
                    case ClearingMode.DownwardClearing:
                        return roof - openingPercentage * height;
                    case ClearingMode.UpwardClearing:
                        return invert + openingPercentage * height;
                }
            }
            return null;
        }

        /// <summary>
        /// Fully closed: downward clearing sits at the roof and upward clearing at the invert. DL
        /// and QMS links instead get invert + 10 whatever their clearing mode, or null when the
        /// invert is missing.
        /// </summary>
        private static double? GetPositionOnOpeningPercentageMin(HydraType? hydraType, ClearingMode? clearingMode, double? roof, double? invert)
        {
            bool isHydraTypeExceptionStatus = hydraType == HydraType.DL || hydraType == HydraType.QMS;

            if (isHydraTypeExceptionStatus)
            {
                return invert == null ? null : (double)invert + 10;
            }

            if (clearingMode != null)
            {
                switch (clearingMode)
                {
                    case ClearingMode.DownwardClearing:
                        return roof;
                    case ClearingMode.UpwardClearing:
                        return invert;
                    default:
                        break;
                }
            }
            return null;
        }

        /// <summary>
        /// Fully open mirrors the closed case: downward clearing moves to the invert and upward
        /// clearing to the roof. Any other mode gives null.
        /// </summary>
        private static double? GetPositionOnOpeningPercentageMax(ClearingMode? clearingMode, double? roof, double? invert)
        {
            if (clearingMode != null)
            {
                switch (clearingMode)
                {
                    case ClearingMode.DownwardClearing:
                        return invert;
                    case ClearingMode.UpwardClearing:
                        return roof;
                    default:
                        break;
                }
            }
            return null;
        }

        private static ClearingMode GetClearingMode(Link link)
        {
            var clearingMode = link.GetClearingModeType();
            if (clearingMode == null)
            {
                throw new InvalidOperationException("Clearing mode is missing for element " + link.Id + ".");
            }

            return (ClearingMode)clearingMode;
        }
    }
}
