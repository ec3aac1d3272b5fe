/*
 * Plain holder for one rerouting handed to a Hydra run: the rerouted and destination sub-model and
 * node names, a mode and a value.
 */
namespace FendaVia.Influx.Hydra.Execution
{
    public class HydraReroutingCondition
    {
        public string ReroutedSubModel { get; set; }
        public string ReroutedNode { get; set; }
        public string DestinationSubModel { get; set; }
        public string DestinationNode { get; set; }
        public int Mode { get; set; }
        public decimal Value { get; set; }
    }
}
