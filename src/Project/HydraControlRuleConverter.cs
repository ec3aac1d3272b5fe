/*
 * Builds the default control rule text for a set of regulated links, with one section per sub
 * model. GetDefaultRulesString checks the list, has GroupLinksBySubModel bucket the links by their
 * sub model value, then for each link writes its name and type, resolves its default action code
 * and appends a default time condition followed by a blank line. A link with no sub model or no
 * resolvable default action throws, and no text is returned.
 */
using System.Text;
using FendaVia.Em2s;
using FendaVia.Influx.Model;
using FendaVia.Influx.Model.Hydraulic;

namespace FendaVia.Influx.Hydra.Project
{
    /// <summary>
    /// A responsible object to convert control rules to Hydra string configuration
    /// </summary>
    public class HydraControlRuleConverter : IHydraControlRuleConverter 
    {
        /// <inheritdoc />
        public string GetDefaultRulesString(DateTime runStartTime, DateTime timeOfForecast, IList<Link> regulatedLinks)
        {
            ValidationHelper.IsNotNull(regulatedLinks);
            ValidationHelper.AllItemsAreNotNull(regulatedLinks);
            
            var builder = new StringBuilder();

            // Links inside a section keep their order from the input list.
            foreach(var linkBySubModel in GroupLinksBySubModel(regulatedLinks)) 
            {
                HydraControlRuleStringWriterHelper.AppendSubModelSection(builder, linkBySubModel.Key);

                foreach(var link in linkBySubModel.Value)
                {
                    HydraControlRuleStringWriterHelper.AppendLinkNameAndType(builder, link);

                    var ruleAction = HydraControlRuleActionResolver.GetControlRuleDefaultActionCode(link);
                    // Unknown means the link has no default action. The name and type line is
                    // already in the builder when this throws, but the builder is discarded with
                    // the exception.
                    if(ruleAction == HydraControlRuleAction.Unknown)
                    {
                        throw new InvalidOperationException($"Default rule action not found for element '{link.Id}'.");
                    }

                    HydraControlRuleStringWriterHelper.AppendDefaultTimeCondition(builder, runStartTime, timeOfForecast, ruleAction);
                    builder.AppendLine();
                }
            }

            return builder.ToString();
        }
        
        /// <summary>
        /// Keys use the default case-sensitive string comparison. For example, two links with sub
        /// model "A" and one with "B" give two entries, with lists of two and one. A null or empty
        /// sub model throws before any grouping is returned.
        /// </summary>
        private static IDictionary<string, IList<Link>> GroupLinksBySubModel(IList<Link> regulatedLinks)
        {
            Dictionary<string, IList<Link>> linksGroupedBySubModel = new();

            foreach(var link in regulatedLinks) 
            {
                var subModel = link.GetSubModel();
                if (string.IsNullOrEmpty(subModel))
                {
                    throw new InvalidOperationException("Sub model extended property is missing for link " + link.Id);
                }
                
                if(!linksGroupedBySubModel.ContainsKey(subModel)) 
                {
                    linksGroupedBySubModel.Add(subModel, new List<Link>());
                }

                linksGroupedBySubModel[subModel].Add(link);
            }

            return linksGroupedBySubModel;
        }
    }
}
