/*
 * Extends a network element with a mutable collection of link configuration strings, a name and a
 * sub-model, and exposes itself as Hydra equipment.
 */
using System.Collections.ObjectModel;
using FendaVia.Influx.Model.Hydraulic;

namespace FendaVia.Influx.Hydra.Project
{
    public class HydraBranch : NetworkElement, IHydraEquipment
    {
        public HydraBranch()
        {
            // Starts with an empty collection so callers can add entries without a null check,
            // though the setter can still replace it.
            this.LinksConfiguration = new Collection<string>();
        }

        public Collection<string> LinksConfiguration { get; set; }

        public string Name { get; set; }

        public string SubModel { get; set; }

        /// <summary>
        /// Implemented explicitly, so the interface's Id simply returns the inherited Id.
        /// </summary>
        string IHydraEquipment.Id
        {
            get
            {
                return this.Id;
            }
        }
    }
}
