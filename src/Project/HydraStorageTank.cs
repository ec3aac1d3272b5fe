using FendaVia.Influx.Entities.Equipments;
using FendaVia.Influx.Model.Hydraulic;

namespace FendaVia.Influx.Hydra.Project
{

    /// <summary>
    /// Classe de représentation des ouvrages de stockage
    /// </summary>
    public class HydraStorageTank : HydraNode, IHydraEquipment
    {
        public HydraStorageTank()
        {
            // Fixes the node type before any object initializer runs, so code that switches on
            // Type treats this node as storage unless Type is reassigned later.
            Type = NodeType.Storage;
        }
        #region Properties
        /// <summary>
        /// Gets or sets the Upstream node of the storage tank
        /// </summary>
        /// <value>
        /// The upstream node.
        /// </value>
        public string UpstreamNode { get; set; }

        /// <summary>
        /// Gets or sets the Downstream node of the storage tank
        /// </summary>
        /// <value>
        /// The downstream node.
        /// </value>
        public string DownstreamNode { get; set; }

        /// <summary>
        /// Gets or sets the invert elevation.
        /// </summary>
        /// <value>
        /// The invert elevation.
        /// </value>
        public double InvertElevation { get; set; }

        /// <summary>
        /// Gets or sets the roof elevation.
        /// </summary>
        /// <value>
        /// The roof elevation.
        /// </value>
        public double RoofElevation {  get; set; }

        /// <summary>
        /// Gets or sets the maximum volume stored in the storage tank.
        /// </summary>
        /// <value>
        /// The maximum volume.
        /// </value>
        public double MaxVolume { get; set; } 
        #endregion

        #region Hydra Project Item
        /// <summary>
        /// Explicit implementation. The bare Id here binds to the inherited member, not to this
        /// one, so it forwards without recursing.
        /// </summary>
        string IHydraEquipment.Id => Id;
        #endregion
    }
}
