using System;
using FendaVia.Influx.Hydra.Execution;
using FendaVia.Influx.Model.Hydraulic;

namespace FendaVia.Influx.Hydra.Project;

/// <summary>
/// Streaming input writer for Hydrared time control rules
/// </summary>
public interface IHydraTimeControlRuleInputWriter
{
    /// <summary>
    /// Write time control rules encoded as input for Hydrared.
    /// </summary>
    /// <param name="context">Writing context for and input</param>
    void WriteInput(HydraInputWriterContext context);
}

/// <summary>
/// Transform a time format of control rule
/// </summary>
public interface IHydraTimeControlRuleConverter
{
    /// <summary>
    /// Convert control rules to Hydrared time format
    /// </summary>
    /// <param name="context">Convertion context</param>
    HydraControlRulesConversionResult ConvertControlRules(HydraControlRulesConversionContext context);
}
