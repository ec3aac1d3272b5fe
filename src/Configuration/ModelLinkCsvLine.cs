/*
 * Maps a link CSV row, holding the link's name and the names of its upstream and downstream nodes,
 * and derives node ids from the row's sub-model and the generic node type name.
 */
using System.ComponentModel.DataAnnotations;
using FendaVia.Influx.Configuration;
using FendaVia.Influx.Hydra;

namespace FendaVia.Influx.Hydra.Configuration
{
    public class ModelLinkCsvLine : ModelObjectBaseCsvLine
    {
        [HydraFieldColumnLabel("Identifiant", true)]
        [Required]
        public override string Name { get; set; }

        [HydraFieldColumnLabel("Noeud amont", true)]
        public string UpstreamNode { get; set; }

        [HydraFieldColumnLabel("Noeud aval", true)]
        public string DownstreamNode { get; set; }

        /// <summary>
        /// A null or empty node name passes through unchanged; otherwise the id joins the
        /// sub-model, the generic node type name and the node name with underscores.
        /// </summary>
        public string UpstreamNodeUniqueIdentifier => GetReferencedUniqueIdentifierFromName(UpstreamNode, Consts.GenericNodTypeName);

        public string DownstreamNodeUniqueIdentifier => GetReferencedUniqueIdentifierFromName(DownstreamNode, Consts.GenericNodTypeName);
    }
}
