/*
 * Stores and reads a network element's Hydra type, sub-model and name as string extended
 * properties under fixed public keys. The two AddCommonExtendedProperties overloads copy the same
 * three values from two kinds of CSV line: name first, then sub-model, then the Hydra type derived
 * from the line. Readers elsewhere, such as the rain writers calling GetSubModel and GetName,
 * depend on these entries being present.
 */
using FendaVia.Influx.Hydra.Configuration;
using FendaVia.Influx.Model.Hydraulic;
using System;

namespace FendaVia.Influx.Hydra.Project
{
    public static class HydraNetworkElementExtendedPropertiesExtensions
    {
        public const string ExtendedPropertyHydraPipeTypeKey = "Hydra_PipeType";
        public const string ExtendedPropertyHydraTypeKey = "Hydra_Type";
        public const string ExtendedPropertyHydraSubModel = "Hydra_SubModel";

        /// <summary>
        /// Public so other code can address the name entry directly by key.
        /// </summary>
        public const string ExtendedPropertyHydraNetworkElementName = "Hydra_ElementName";

        /// <summary>
        /// Returns null when no type was stored. A stored string that is not a HydraType name or
        /// value makes Enum.Parse throw.
        /// </summary>
        public static HydraType? GetHydraType(this NetworkElement element)
        {
            string hydraTypeString = element.ExtendedProperties.Get(ExtendedPropertyHydraTypeKey);

            if (hydraTypeString == null)
            {
                return null;
            }

            return (HydraType)Enum.Parse(typeof(HydraType), hydraTypeString);
        }

        public static void AddHydraType(this NetworkElement element, HydraType type)
        {
            // Stored as the member name, which GetHydraType parses back.
            element.ExtendedProperties.Add(ExtendedPropertyHydraTypeKey, type.ToString("G"));
        }

        public static void AddSubModel(this NetworkElement element, string subModel)
        {
            element.ExtendedProperties.Add(ExtendedPropertyHydraSubModel, subModel);
        }

        public static string GetSubModel(this NetworkElement element)
        {
            return element.ExtendedProperties.Get(ExtendedPropertyHydraSubModel);
        }

        public static void AddName(this NetworkElement element, string name)
        {
            element.ExtendedProperties.Add(ExtendedPropertyHydraNetworkElementName, name);
        }

        public static string GetName(this NetworkElement element)
        {
            return element.ExtendedProperties.Get(ExtendedPropertyHydraNetworkElementName);
        }

        /// <summary>
        /// Copies the name, sub-model and the type returned by line.GetHydraType() onto the
        /// element. The standard rain writer later throws if the name or sub-model entries are
        /// null.
        /// </summary>
        public static void AddCommonExtendedProperties(this
            NetworkElement element,
            ModelObjectBaseCsvLine line)
        {
            // Mandatory run extended properties
            element.AddName(line.Name);
            element.AddSubModel(line.SubModel);

            // Mandatory by Hydra extension code
            element.AddHydraType(line.GetHydraType());
        }

        /// <summary>
        /// Same three steps as the overload above, for the MagesV1 CSV line type.
        /// </summary>
        public static void AddCommonExtendedProperties(this
            NetworkElement element,
            ModelObjectBaseCsvLineMagesV1 line)
        {
            // Mandatory run extended properties
            element.AddName(line.Name);
            element.AddSubModel(line.SubModel);

            // Mandatory by Hydra extension code
            element.AddHydraType(line.GetHydraType());
        }
    }
}
