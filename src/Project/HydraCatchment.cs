/*
 * A catchment that also carries a sub-model and a name.
 */
using FendaVia.Influx.Model.Hydraulic;

namespace FendaVia.Influx.Hydra.Project
{
    public class HydraCatchment : Catchment
    {
        public string SubModel { get; set; }

        public string Name { get; set; }
    }
}
