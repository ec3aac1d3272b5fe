/*
 * Models a weir as a Hydra link whose type is fixed to Weir when constructed.
 */
using FendaVia.Influx.Entities.Equipments;
using FendaVia.Influx.Model.Hydraulic;

namespace FendaVia.Influx.Hydra.Project
{
    public class HydraWeir : HydraLink, IHydraEquipment
    {
        public HydraWeir()
        {
            Type = LinkType.Weir;
        }

        #region Hydra Project Item
        /// <summary>
        /// Explicit implementation, visible only through IHydraEquipment, returning the inherited
        /// Id.
        /// </summary>
        string IHydraEquipment.Id => Id;
        #endregion
    }
}
