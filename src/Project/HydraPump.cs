/*
 * A hydraulic link set to pump type on construction, usable as equipment.
 */
namespace FendaVia.Influx.Hydra.Project
{
    using FendaVia.Influx.Model.Hydraulic;

    public class HydraPump : HydraLink, IHydraEquipment
    {
        public HydraPump()
        {
            Type = LinkType.Pump;
        }

        /// <summary>
        /// Answers the interface's Id with the Id inherited from HydraLink.
        /// </summary>
        string IHydraEquipment.Id => Id;
    }
}
