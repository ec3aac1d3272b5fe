using FendaVia.Influx.Configuration.Export;
using FendaVia.Influx.Configuration.Export.Definitions;
using FendaVia.Influx.Hydra.Entities;

using System.Collections.Generic;
using System.Linq;
using FendaVia.Em2s;
using FendaVia.Influx.Hydra.Configuration;
using FendaVia.Influx.Model.Hydraulic;
namespace FendaVia.Influx.Hydra.Configuration.Export
{
    /// <summary>
    /// Hydra rtc configuration export definition.
    /// </summary>
    public sealed class HydraRtcConfigurationExportDefinition : IConfigurationEntityExportDefinition
    {
        #region Constants

        /// <summary>
        /// Header name - Observation model entity id (frozen)
        /// </summary>
        internal static string HeaderObservationModelId => "Observation model entity id";

        /// <summary>
        /// Header name - Observation type (frozen)
        /// </summary>
        internal static string HeaderObservationInputType => "Observation type (fixed/mixed)";

        /// <summary>
        /// Header name - Observation fixed value (frozen)
        /// </summary>
        internal static string HeaderObservationFixedValue => "Observation fixed value";

        /// <summary>
        /// Header name - Observation mixed input series ids (frozen)
        /// </summary>
        internal static string HeaderObservationMixedInputSeriesIds => "Observation mixed input series ids";

        /// <summary>
        /// Header name - Forecast model entity id (frozen)
        /// </summary>
        internal static string HeaderForecastModelId => "Forecast model entity id";

        /// <summary>
        /// Header name - Forecast type (frozen)
        /// </summary>
        internal static string HeaderForecastInputType => "Forecast type (fixed/mixed)";

        /// <summary>
        /// Header name - Forecast fixed value (frozen)
        /// </summary>
        internal static string HeaderForecastFixedValue => "Forecast fixed value";

        /// <summary>
        /// Header name - Forecast mixed input series ids (frozen)
        /// </summary>
        internal static string HeaderForecastMixedInputSeriesIds => "Forecast mixed input series ids";

        /// <summary>
        /// Exported bueprint file name
        /// </summary>
        internal static string FileName => (string)LocalizableString.FromFormatCurrentCulture(HydraResources.ExportDefinitionLabelHydraRtc);

        #endregion

        #region Methods

        /// <inheritdoc />
        public List<ConfigurationExport> Export(IEnumerable<EntityBase> entities)
        {
            return new List<ConfigurationExport>()
            {
                new ConfigurationExport(
                  this.Export(FilterEntities(entities)),
                  FileName)
            };
        }

        /// <summary>
        /// Export control rules
        /// </summary>
        public List<ConfigurationExportLine> Export(IEnumerable<ModelControlRuleBase> rules)
        {
            // The header comes first even when there are no rules.
            var lines = new List<ConfigurationExportLine>
            {
                GetHeaderLine()
            };

            // Each rule gives exactly one line, in the order of the rules given.
            lines.AddRange(rules.SelectMany(rule => Export(rule)));

            return lines;
        }

        /// <summary>
        /// Export a control rule
        /// </summary>
        public List<ConfigurationExportLine> Export(ModelControlRuleBase rule)
        {
            var lines = new List<ConfigurationExportLine>();

            // Column order: name, then 4 observation columns (hindcast rule), then 4 forecast
            // columns, matching GetHeaderLine.
            var values = new List<string> { rule.Name };

            values.AddRange(GetLinesForModelForcingRuleInputBase(rule.HindcastForcingRule));
            values.AddRange(GetLinesForModelForcingRuleInputBase(rule.ForecastForcingRule));

            lines.Add(new ConfigurationExportLine(values));

            return lines;
        }

        /// <summary>
        /// Always returns exactly 4 values so the columns stay aligned: link id, type, fixed value
        /// and series ids (one of the last two empty).
        /// </summary>
        private static List<string> GetLinesForModelForcingRuleInputBase(ModelForcingRuleBase rule)
        {
            var values = new List<string>();
            // A missing rule gives 4 empty cells, which keeps the columns of the rest of the row
            // in place.
            if (rule is null)
            {
                values.Add(string.Empty);
                values.Add(string.Empty);
                values.Add(string.Empty);
                values.Add(string.Empty);
                return values;
            }
            var ruleInput = rule.Input;
            values.Add(rule.LinkId);

            if (ruleInput is ModelForcingRuleFixedValueInput fixedValueInput)
            {
                values.Add("fixed");
                // The series column stays empty for fixed input, and the fixed column stays empty
                // for mixed input.
                values.Add(ConfigurationExportHelper.Format(fixedValueInput.FixedValue));
                values.Add(string.Empty);
            }
            else if (ruleInput is ModelForcingRuleMixedInput mixedInput)
            {
                values.Add("mixed");
                values.Add(string.Empty);
                values.Add(string.Join(ConfigurationExportHelper.ObjectsInCollectionSeparator, mixedInput.ModelMixedInput.Inputs.SelectNonNull(ConfigurationExportHelper.GetModelMixedInputTimeSeriesId)));
            }
            else
            {
                // An input that is neither fixed nor mixed keeps the link id and leaves type and
                // value empty.
                values.Add(string.Empty);
                values.Add(string.Empty);
                values.Add(string.Empty);
            }

            return values;
        }

        private static ConfigurationExportLine GetHeaderLine()
        {
            // Must list 9 headers to match the 9 values each rule line writes.
            return new ConfigurationExportLine(new List<string>
            {
                ConfigurationExportHelper.HeaderName,
                HeaderObservationModelId,
                HeaderObservationInputType,
                HeaderObservationFixedValue,
                HeaderObservationMixedInputSeriesIds,
                HeaderForecastModelId,
                HeaderForecastInputType,
                HeaderForecastFixedValue,
                HeaderForecastMixedInputSeriesIds
            });
        }

        /// <summary>
        /// Only pump and valve control rules are exported. Pumps come before valves, not in input
        /// order.
        /// </summary>
        private static IEnumerable<ModelControlRuleBase> FilterEntities(IEnumerable<EntityBase> entities)
        {
            var rules = entities.OfType<ModelControlRuleBase>();
            var filteredRules = new List<ModelControlRuleBase>();

            filteredRules.AddRange(rules.OfType<HydraPumpControlRule>());
            filteredRules.AddRange(rules.OfType<HydraValveControlRule>());

            return filteredRules;
        }
        #endregion
    }
}
