/*
 * Reads and writes a node's alias through the "Hydra_Alias" extended property.
 */
using FendaVia.Influx.Model.Hydraulic;

namespace FendaVia.Influx.Hydra.Project
{
    public static class HydraNodeExtendedPropertiesExtensions
    {
        public const string ExtendedPropertyAliasKey = "Hydra_Alias";

        /// <summary>
        /// Returns null if AddAlias was never called.
        /// </summary>
        public static string GetAlias(this Node node)
        {
            return node.ExtendedProperties.Get(ExtendedPropertyAliasKey);
        }

        public static void AddAlias(this Node node, string alias)
        {
            node.ExtendedProperties.Add(ExtendedPropertyAliasKey, alias);
        }
    }
}
