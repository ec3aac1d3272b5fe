/*
 * A link type that adds no members to the base link.
 */
using FendaVia.Influx.Model.Hydraulic;

namespace FendaVia.Influx.Hydra.Project
{
    public class HydraLink : Link
    {
    }
}
