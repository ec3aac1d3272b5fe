using System;
using FendaVia.Influx.Hydra.Execution;
using FendaVia.Influx.Model.Hydraulic;

namespace FendaVia.Influx.Hydra.Project;

/// <summary>
/// Streaming input writer for Hydrared string control rules
/// </summary>
public interface IHydraStringControlRuleInputWriter
{
    /// <summary>
    /// Write string control rules encoded as input for Hydrared.
    /// </summary>
    /// <param name="context">Writing context for and input</param>
    void WriteInput(HydraInputWriterContext context);
}

/// <summary>
/// Transform a cstring format of control rule
/// </summary>
public interface IHydraStringControlRuleConverter
{
    /// <summary>
    /// Convert control rules
    /// </summary>
    /// <param name="context">Convertion context</param>
    HydraControlRulesConversionResult ConvertControlRules(HydraControlRulesConversionContext context);
}
