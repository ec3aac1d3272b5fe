using FendaVia.Influx.Entities.Equipments;
using FendaVia.Influx.Hydra.Entities;
using FendaVia.Influx.Model.Hydraulic;

namespace FendaVia.Influx.Hydra.Project
{
    /// <summary>
    /// Classe de représentation des vannes
    /// </summary>
    public class HydraValve : HydraLink, IHydraEquipment
    {
        public HydraValve()
        {
            // Set in the constructor so every valve starts classified as a valve link, including
            // one built with an object initializer.
            Type = LinkType.Valve;
        }

        #region Properties
        /// <summary>
        /// Gets or sets the height controlling the valve.
        /// </summary>
        /// <value>
        /// The height.
        /// </value>
        public double Height { get; set; }

        /// <summary>
        /// Gets or sets the width of the valve.
        /// </summary>
        /// <value>
        /// The width.
        /// </value>
        public double Width { get; set; }

        /// <summary>
        /// Gets or sets the type of the valve.
        /// </summary>
        /// <value>
        /// The type of the valve.
        /// </value>
        public ClearingMode ValveType { get; set; }

        /// <summary>
        /// Gets or sets the roof of the valve.
        /// </summary>
        /// <value>
        /// The roof.
        /// </value>
        public double Roof { get; set; }

        /// <summary>
        /// Gets or sets the invert of the valve.
        /// </summary>
        /// <value>
        /// The invert.
        /// </value>
        public double Invert { get; set; }
        #endregion

        #region Hydra Project Item
        /// <summary>
        /// Reachable only through the interface. The name resolves to the inherited Id, so the call
        /// forwards to it rather than calling itself.
        /// </summary>
        string IHydraEquipment.Id => Id;
        #endregion
    }
}
