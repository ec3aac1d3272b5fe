/*
 * Writes the time control rule file and the default rule file into the run directory. WriteInput
 * copies the context's control rules into a conversion context, then writes the converted rules
 * text to the file named by Consts.RtcFileName. The links that conversion regulated go to the
 * generic converter, whose default rules are written to Consts.RtcDefaultFileName. The order is
 * fixed because the default file needs those regulated links, and both files are overwritten
 * rather than appended.
 */
using System.Diagnostics.CodeAnalysis;
using FendaVia.Em2s;
using FendaVia.Influx.Model.Hydraulic;

namespace FendaVia.Influx.Hydra.Project;

/// <summary>
/// This is the class responsible to write time control rules into input files in <see cref="HydraModelExecution.RunDirectory"/>
/// </summary>
[ExcludeFromCodeCoverage]
public class HydraTimeControlRuleInputWriter : IHydraTimeControlRuleInputWriter
{
    private readonly IHydraTimeControlRuleConverter timeControlRuleConverter;
    private readonly IHydraControlRuleConverter controlRuleConverter;

    /// <summary>
    /// Initializes a new instance of the <see cref="HydraTimeControlRuleInputWriter" /> class.
    /// </summary>
    /// <param name="timeControlRuleConverter"> Hydra Time Control Rules converter</param>
    /// <param name="controlRuleConverter"> Generic Hydra Control Rule converter</param>
    public HydraTimeControlRuleInputWriter(IHydraTimeControlRuleConverter timeControlRuleConverter, IHydraControlRuleConverter controlRuleConverter)
    {
        this.timeControlRuleConverter = timeControlRuleConverter;
        this.controlRuleConverter = controlRuleConverter;
    }

    /// <inheritdoc />
    public void WriteInput(HydraInputWriterContext context)
    {
        var controlRulesConversionContext = new HydraControlRulesConversionContext(context.RunStartInfo, context.RunConfiguration);
        // The conversion context starts with its own rule list, so the context's rules are added
        // to it here.
        controlRulesConversionContext.ControlRules.AddRange(context.ControlRules);
        
        var regulatedLinks = WriteRtcRulesFiles(context, controlRulesConversionContext);
        
        // Start time and time of forecast are taken from the conversion context, so both files use
        // the same times.
        WriteDefaultRtcRulesFiles(context.ModelExecution.RunDirectory, controlRulesConversionContext.StartTime, controlRulesConversionContext.TimeOfForecast, regulatedLinks);
    }

    private IList<Link> WriteRtcRulesFiles(HydraInputWriterContext context, HydraControlRulesConversionContext controlRulesConversionContext)
    {
        // The false argument truncates any existing file from an earlier write.
        using (var stream = new StreamWriter(Path.Combine(context.ModelExecution.RunDirectory, Consts.RtcFileName), false))
        {
            var conversionResult = timeControlRuleConverter.ConvertControlRules(controlRulesConversionContext);

            stream.Write(conversionResult.ControlRulesString);
            
            // Returning inside the using block still disposes the writer, so the rules text is
            // flushed before the default file is written.
            return conversionResult.RegulatedLinks;
        }
    }

    private void WriteDefaultRtcRulesFiles(string runDirectory, DateTime runStartTime, DateTime timeOfForecast, IList<Link> regulatedLinks)
    {
        using (var defaultRulesFile = new StreamWriter(Path.Combine(runDirectory, Consts.RtcDefaultFileName), false))
        {
            // With no regulated links the default rules string is empty, and the file is left
            // empty.
            defaultRulesFile.Write(controlRuleConverter.GetDefaultRulesString(runStartTime, timeOfForecast, regulatedLinks));
        }
    }

}
