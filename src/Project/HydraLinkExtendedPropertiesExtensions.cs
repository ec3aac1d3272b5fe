/*
 * Typed getters and adders over a link's string-keyed extended properties, storing elevations,
 * pump maximum flow, regulation mode, clearing mode and pipe type under "Hydra_" keys. Doubles go
 * through GetDouble/AddDouble, and enums are stored by name and parsed back. A getter returns null
 * when its key is absent, so it can only find a value after the matching adder has run.
 */
using FendaVia.Influx.Hydra.Entities;
using FendaVia.Influx.Model.Hydraulic;
using System;

namespace FendaVia.Influx.Hydra.Project
{
    public static class HydraLinkExtendedPropertiesExtensions
    {
        /// <summary>
        /// Each key is used by exactly one getter and adder pair, so renaming a key orphans values
        /// already stored under the old name.
        /// </summary>
        private const string ExtendedPropertyRoofElevation = "Hydra_RoofElevation";
        private const string ExtendedPropertyInvertElevation = "Hydra_InvertElevation";
        private const string ExtendedPropertyMaxFlow = "Hydra_MaxFlow";
        private const string ExtendedPropertyRgValveRegulationMode = "Hydra_RGRegulationMode";
        private const string ExtendedPropertyValveType = "Hydra_ValveType";

        /// <summary>
        /// Same literal as the public pipe type key in the network element extensions, so both
        /// classes address one entry.
        /// </summary>
        private const string ExtendedPropertyHydraPipeTypeKey = "Hydra_PipeType";

        public static double? GetRoofElevation(this Link link)
        {
            return link.ExtendedProperties.GetDouble(ExtendedPropertyRoofElevation);
        }

        public static void AddRoofElevation(this Link link, double value)
        {
            link.ExtendedProperties.AddDouble(ExtendedPropertyRoofElevation, value);
        }

        public static double? GetInvertElevation(this Link link)
        {
            return link.ExtendedProperties.GetDouble(ExtendedPropertyInvertElevation);
        }

        public static void AddInvertElevation(this Link link, double value)
        {
            link.ExtendedProperties.AddDouble(ExtendedPropertyInvertElevation, value);
        }

        public static double? GetPumpMaxFlow(this Link link)
        {
            return link.ExtendedProperties.GetDouble(ExtendedPropertyMaxFlow);
        }

        public static void AddPumpMaxFlow(this Link link, double value)
        {
            link.ExtendedProperties.AddDouble(ExtendedPropertyMaxFlow, value);
        }

        /// <summary>
        /// A missing key yields null, but a stored string that is not a member name or value makes
        /// Enum.Parse throw ArgumentException.
        /// </summary>
        public static HydraRegulationMode? GetRegulationMode(this Link link)
        {
            string strValue = link.ExtendedProperties.Get(ExtendedPropertyRgValveRegulationMode);

            if (strValue == null)
            {
                return null;
            }

            return (HydraRegulationMode)Enum.Parse(typeof(HydraRegulationMode), strValue);
        }

        public static void AddRegulationMode(this Link link, HydraRegulationMode value)
        {
            // The "G" format writes the member name, for example a member named X is stored as
            // "X", which Enum.Parse in the getter reads back.
            link.ExtendedProperties.Add(ExtendedPropertyRgValveRegulationMode, value.ToString("G"));
        }

        /// <summary>
        /// Reads the entry stored under the ValveType key, where AddClearingMode writes a
        /// ClearingMode name.
        /// </summary>
        public static ClearingMode? GetClearingModeType(this Link link)
        {
            var strValue = link.ExtendedProperties.Get(ExtendedPropertyValveType);

            if (strValue == null)
            {
                return null;
            }

            return (ClearingMode)Enum.Parse(typeof(ClearingMode), strValue);
        }

        public static void AddClearingMode(this Link link, ClearingMode value)
        {
            link.ExtendedProperties.Add(ExtendedPropertyValveType, value.ToString("G"));
        }

        public static void AddPipeType(this Link element, string type)
        {
            element.ExtendedProperties.Add(ExtendedPropertyHydraPipeTypeKey, type);
        }

        public static string GetPipeType(this Link link)
        {
            return link.ExtendedProperties.Get(ExtendedPropertyHydraPipeTypeKey);
        }

        /// <summary>
        /// Copies the valve's Invert, Roof and ValveType into extended properties through the link
        /// extensions above, so a HydraValve has to be usable as a Link.
        /// </summary>
        public static void AddValveCommonExtendedProperties(this HydraValve valve)
        {
            // Mandatory run extended properties
            valve.AddInvertElevation(valve.Invert);
            valve.AddRoofElevation(valve.Roof);
            valve.AddClearingMode(valve.ValveType);
        }
    }
}
