/*
 * Chooses the rain input writer from the kinds of rain boundary inputs given. Spatial inputs get
 * the spatial writer chain and standard inputs get the standard chain, each built with new
 * concrete writers. A mix of both kinds, or a list with neither kind, throws.
 */
using FendaVia.Em2s;
using FendaVia.Influx.Hydra.Execution;
using FendaVia.Influx.Model.Hydraulic.Execution;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FendaVia.Influx.Hydra.Project
{
    public class RainInputWriterFactory : IRainInputWriterFactory
    {
        public IHydraRainInputWriter Create(IList<HydraulicModelRainBoundariesInput> rainBoundaries)
        {
            ValidationHelper.IsNotNull(rainBoundaries, nameof(rainBoundaries));
            // The list must hold at least one input; an empty list is rejected before any type
            // check.
            ValidationHelper.IsGreaterThan(rainBoundaries.Count, 0, nameof(rainBoundaries));

            int spatialInputsCount = rainBoundaries.OfType<HydraSpatialRainBoundariesInput>().Count();
            int standardInputsCount = rainBoundaries.OfType<HydraulicModelStandardRainBoundariesInput>().Count();

            // Spatial and standard inputs cannot be combined in one run.
            if (spatialInputsCount > 0 && standardInputsCount > 0)
            {
                throw new ArgumentOutOfRangeException(nameof(rainBoundaries));
            }

            if (spatialInputsCount > 0)
            {
                return new HydraSpatialRainInputWriter(new HydraSpatialRainFileWriter(new Input.Rain.Spatial.HydraSpatialRainWriter()));
            }

            if (standardInputsCount > 0)
            {
                return new HydraStandardRainInputWriter(new HydraStandardRainFileWriter(new HydraStandardRainWriter()));
            }

            // Reached when every input is some other subtype of HydraulicModelRainBoundariesInput.
            throw new InvalidOperationException("Can't found input writer for this type of rainBoundaries");
        }
    }
}
