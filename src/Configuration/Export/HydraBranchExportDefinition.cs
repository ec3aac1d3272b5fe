/*
 * Turns the HydraBranch entities found in a mixed entity list into one configuration file with one
 * row per branch. A DefaultConfigurationEntityExportBehavior is set up once per instance with six
 * headers, each paired with a function that reads one cell value from a branch. Export filters the
 * input by type, hands the branches to that behavior and wraps the resulting lines with the
 * localized file name. The collection columns (conducts, equipments, annotations) are flattened
 * into a single cell using the shared collection separator.
 */
using FendaVia.Influx.Configuration.Export;
using FendaVia.Influx.Configuration.Export.Definitions;
using FendaVia.Influx.Hydra.Configuration;

using System.Collections.Generic;
using System.Linq;
using FendaVia.Em2s;
using FendaVia.Influx.Hydra.Entities;
using FendaVia.Influx.Model.Hydraulic;
namespace FendaVia.Influx.Hydra.Configuration.Export
{
    /// <summary>
    /// Definition that describes how to convert a list of <see cref="HydraBranch"/>
    /// into a configuration file
    /// </summary>
    public sealed class HydraBranchExportDefinition : IConfigurationEntityExportDefinition
    {
        /// <summary>
        /// Exported bueprint file name
        /// </summary>
        internal static string FileName => (string)LocalizableString.FromFormatCurrentCulture(HydraResources.ExportDefinitionLabelHydraBranch);

        /// <summary>
        /// Branch id header name (frozen)
        /// </summary>
        internal static string HeaderBranchId => "Branch id";

        /// <summary>
        /// Branch name header name (frozen)
        /// </summary>
        internal static string HeaderBranchName => "Branch name";

        /// <summary>
        /// Maximum storage volume header name (frozen)
        /// </summary>
        internal static string HeaderMaximumStorageVolume => "Maximum storage volume";

        /// <summary>
        /// Conducts header name (frozen)
        /// </summary>
        internal static string HeaderConducts => "Conducts";

        /// <summary>
        /// Equipments header name (frozen)
        /// </summary>
        internal static string HeaderEquipments => "Equipments";

        /// <summary>
        /// Annotations header name (frozen)
        /// </summary>
        internal static string HeaderAnnotations => "Annotations";

        /// <summary>
        /// This is a field initializer, which in C# cannot reference instance members, so the
        /// selector helpers below must stay static.
        /// </summary>
        private readonly DefaultConfigurationEntityExportBehavior<HydraBranch> exportBehavior =
            new DefaultConfigurationEntityExportBehavior<HydraBranch>()
                .RegisterExportDefinition(HeaderBranchId, ConfigurationExportHelper.GetId)
                .RegisterExportDefinition(HeaderBranchName, hbranch => hbranch.Name)
                .RegisterExportDefinition(HeaderMaximumStorageVolume, hbranch => ConfigurationExportHelper.Format(hbranch.MaximumStorageVolume))
                .RegisterExportDefinition(HeaderConducts, GetConducts)
                .RegisterExportDefinition(HeaderEquipments, GetEquipments)
                .RegisterExportDefinition(HeaderAnnotations, GetAnnotations);

        /// <inheritdoc />
        public List<ConfigurationExport> Export(IEnumerable<EntityBase> entities)
        {
            // The returned list always holds exactly one export, even when the input has no
            // branches; entities of any other type are dropped by OfType.
            return new List<ConfigurationExport>()
            {
                new ConfigurationExport(
                  this.exportBehavior.Export(entities.OfType<HydraBranch>()), FileName)
            };
        }

        private static string GetConducts(HydraBranch branch)
        {
            // Each item's string form becomes one element of the joined cell, and an empty
            // collection yields an empty cell.
            return string.Join(ConfigurationExportHelper.ObjectsInCollectionSeparator, branch.LinksConfiguration);
        }

        private static string GetEquipments(HydraBranch branch)
        {
            // Each equipment is written as its name, then the properties separator, then its id,
            // and these pairs are joined with the collection separator; entries removed by
            // SelectNonNull do not appear.
            return string.Join(ConfigurationExportHelper.ObjectsInCollectionSeparator, branch.Equipments.SelectNonNull().Select(equipment => $"{equipment.Equipment.Name}{ConfigurationExportHelper.PropertiesInObjectSeparator}{equipment.Equipment.Id}"));
        }

        private static string GetAnnotations(HydraBranch branch)
        {
            // Only the annotation texts are written; SelectNonNull maps each annotation to its
            // Text, and the results are joined into one cell.
            return string.Join(ConfigurationExportHelper.ObjectsInCollectionSeparator, branch.Annotations.SelectNonNull(annotation => annotation.Text));
        }
    }
}
