/*
 * Holds what the spatial rain writer needs: timed spatial rain fields, the scale factor applied to
 * rain data, and a flag for the MagesV1 model format.
 */
using FendaVia.Em2s.TimeSeries;
using FendaVia.Influx.TimeSeries;
using System.Collections.Generic;

namespace FendaVia.Influx.Hydra.Project
{
    public class HydraSpatialRainWriterContext
    {
        /// <summary>
        /// Unlike the other two members, this has a public setter, so the values can be replaced
        /// after construction.
        /// </summary>
        public IEnumerable<TimeValue<SpatialField>> Values { get; set; }

        public double RainDataScale { get; }

        public bool MagesV1Model { get; }

        public HydraSpatialRainWriterContext(IEnumerable<TimeValue<SpatialField>> values, double rainDataScale, bool magesV1Model)
        {
            this.Values = values;
            this.RainDataScale = rainDataScale;
            this.MagesV1Model = magesV1Model;
        }
    }
}
