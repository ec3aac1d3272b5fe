/*
 * StringBuilder helpers that write pieces of the control rule text: a line naming a link and its
 * type keyword, a sub model banner that opens a CASE block, and a default rule keyed on time.
 */
using System.Text;
using FendaVia.Influx.Model.Hydraulic;

namespace FendaVia.Influx.Hydra.Project;

public static class HydraControlRuleStringWriterHelper
{
    public static void AppendLinkNameAndType(this StringBuilder builder, Link link)
    {
        ValidationHelper.IsNotNull(builder);
        ValidationHelper.IsNotNull(link);
        var name = link.GetName();
        if (name is null)
        {
            throw new InvalidOperationException($"Network element name extended property is missing for link {link.Id}");
        }

        // The keyword is padded to five characters so that names line up; for example "QDP"
        // becomes "QDP  ", followed by a space and the quoted name. Longer keywords are not cut.
        builder
            .AppendFormat("{0} '{1}'", HydraControlRuleElementTypeConverter.GetControlRuleElementType(link)
                .PadRight(5, ' '), name)
            .AppendLine();
    }

    public static void AppendSubModelSection(this StringBuilder builder, string subModel)
    {
        builder.AppendLine("!----------------------------");
        builder.Append("! ").AppendLine(subModel);
        builder.AppendLine("!----------------------------");
        builder.AppendLine();
        builder
            .Append("$ CASE ( ")
            .Append(subModel)
            .AppendLine(" )");
        builder.AppendLine();
    }

    /// <summary>
    /// Unlike the other helpers, this is not an extension method. TIME is the run start relative to
    /// the forecast time, in hours with three decimals, formatted in HydraCulture.
    /// </summary>
    public static void AppendDefaultTimeCondition(
        StringBuilder builder,
        DateTime startTime,
        DateTime timeOfForecast,
        HydraControlRuleAction ruleAction)
    {
        builder
            .AppendFormat(Consts.HydraCulture,
                "IF  ( TIME GT {0:0.000} ) THEN ( {1}  {2} )",
                GetStartTimeOffset(startTime, timeOfForecast),
                ruleAction.ToString("G"),
                "\"DEFAUT\"")
            .AppendLine();
    }

    /// <summary>
    /// Uses fractional hours; a start 90 minutes before the forecast gives -1.5, written as -1.500.
    /// </summary>
    private static double GetStartTimeOffset(DateTime startTime, DateTime timeOfForecast)
    {
        return (startTime - timeOfForecast).TotalHours;
    }
}
