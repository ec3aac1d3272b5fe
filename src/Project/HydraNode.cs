/*
 * A node that also carries a sub-model and a name as plain properties.
 */
using FendaVia.Influx.Model.Hydraulic;

namespace FendaVia.Influx.Hydra.Project
{
    public class HydraNode : Node
    {
        public HydraNode()
        {
        }

        public string SubModel { get; set; }

        public string Name { get; set; }
    }
}
