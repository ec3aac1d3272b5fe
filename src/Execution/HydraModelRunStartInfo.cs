/*
 * Extends the shared hydraulic run start info with a Hydra run mode and a save time that defaults
 * to zero.
 */
using System;
using FendaVia.Influx.Hydra.Entities;
using FendaVia.Influx.Hydra.Project;
using FendaVia.Influx.Model.Hydraulic.Execution;

namespace FendaVia.Influx.Hydra.Execution
{
    public class HydraModelRunStartInfo : HydraulicModelRunStartInfo
    {
        public HydraRunMode RunMode { get; set; }

        public TimeSpan SaveTime { get; set; } = TimeSpan.Zero;
    }
}
