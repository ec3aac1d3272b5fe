/*
 * Base CSV line for links. It holds the raw upstream and downstream node names and turns each into
 * a referenced unique identifier using the generic node type name.
 */
using System.ComponentModel.DataAnnotations;

namespace FendaVia.Influx.Hydra.Configuration
{
    public class ModelLinkCsvLineMagesV1 : ModelObjectBaseCsvLineMagesV1
    {
        [HydraFieldColumnLabelAttributeMagesV1("NOEUD_AMONT", true)]
        public string UpstreamNode { get; set; }

        [HydraFieldColumnLabelAttributeMagesV1("NOEUD_AVAL", true)]
        public string DownstreamNode { get; set; }

        /// <summary>
        /// Computed on each access from the current name, so it always reflects the latest
        /// UpstreamNode value.
        /// </summary>
        public string UpstreamNodeUniqueIdentifier => GetReferencedUniqueIdentifierFromName(UpstreamNode, Consts.GenericNodTypeName);

        public string DownstreamNodeUniqueIdentifier => GetReferencedUniqueIdentifierFromName(DownstreamNode, Consts.GenericNodTypeName);
    }
}
