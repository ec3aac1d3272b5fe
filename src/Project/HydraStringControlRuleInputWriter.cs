/*
 * Writes the two control-rule files of a run into its run directory. WriteInput builds a
 * conversion context from the run start info and configuration and copies the run's control rules
 * into it. It then writes the rules file from the string converter's output, and after that the
 * default rules file for the links that the conversion reported as regulated. The order matters
 * because the default file is built from the regulated links that the first step returns.
 */
using System;
using FendaVia.Em2s;
using FendaVia.Influx.Execution;
using FendaVia.Influx.Extensibility;
using FendaVia.Influx.Hydra.Project;
using FendaVia.Influx.Model.Hydraulic;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;

namespace FendaVia.Influx.Hydra.Project
{

    [ExcludeFromCodeCoverage]
    public class HydraStringControlRuleInputWriter : IHydraStringControlRuleInputWriter
    {
        private readonly IHydraStringControlRuleConverter stringControlRuleConverter;
        private readonly IHydraControlRuleConverter hydraControlRuleConverter;

        public HydraStringControlRuleInputWriter(IHydraStringControlRuleConverter stringControlRuleConverter, IHydraControlRuleConverter hydraControlRuleConverter)
        {
            this.stringControlRuleConverter = stringControlRuleConverter;
            this.hydraControlRuleConverter = hydraControlRuleConverter;
        }

        public void WriteInput(HydraInputWriterContext context)
        {
            var controlRulesConversionContext = new HydraControlRulesConversionContext(context.RunStartInfo, context.RunConfiguration);
            controlRulesConversionContext.ControlRules.AddRange(context.ControlRules);
            var regulatedLinks = WriteRtcRulesFiles(context, controlRulesConversionContext);
            WriteDefaultRtcRulesFiles(context.ModelExecution.RunDirectory, controlRulesConversionContext.StartTime, controlRulesConversionContext.TimeOfForecast, regulatedLinks);
        }

        private void WriteDefaultRtcRulesFiles(string runDirectory, DateTime runStartTime, DateTime timeOfForecast, IList<Link> regulatedLinks)
        {
            // Both files are opened with append set to false, so a rerun in the same directory
            // replaces their earlier content.
            using (var stream = new StreamWriter(Path.Combine(runDirectory, Consts.RtcDefaultFileName), false))
            {
                stream.Write(hydraControlRuleConverter.GetDefaultRulesString(runStartTime, timeOfForecast, regulatedLinks));
            }
        }

        private IList<Link> WriteRtcRulesFiles(HydraInputWriterContext context, HydraControlRulesConversionContext controlRulesConversionContext)
        {
            using (var stream = new StreamWriter(Path.Combine(context.ModelExecution.RunDirectory, Consts.RtcFileName), false))
            {
                // Conversion runs while the file is already open. An exception here leaves the
                // rules file truncated and the default file unwritten.
                var result = stringControlRuleConverter.ConvertControlRules(controlRulesConversionContext);
                stream.Write(result.ControlRulesString);
                return result.RegulatedLinks;
            }
        }
    }
}
