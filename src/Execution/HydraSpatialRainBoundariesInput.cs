using System.Collections.Generic;
using System.Linq;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Influx.Model.Hydraulic.Execution;

namespace FendaVia.Influx.Hydra.Execution
{
    /// <summary>
    /// Spatial rain boundaries input for a hydraulic model.
    /// </summary>
    public class HydraSpatialRainBoundariesInput : HydraulicModelRainBoundariesInput
    {
        /// <summary>
        /// Deferred LINQ query, not a list: the missing-sample filter runs again each time samples
        /// are read, so the source enumerable must stay readable for the life of this input.
        /// </summary>
        private readonly IEnumerable<DataSample<SpatialField>> samples;

        /// <summary>
        /// Initializes a new instance of the <see cref="HydraSpatialRainBoundariesInput"/> class.
        /// </summary>
        /// <param name="samples">The spatial rain samples.</param>
        /// <param name="rainDataScale">Rain data scale.</param>
        public HydraSpatialRainBoundariesInput(IEnumerable<DataSample<SpatialField>> samples, double rainDataScale)
        {
            RainDataScale = rainDataScale;

            // Filter out missing samples right here. If all samples were missing, then no samples would be retrieved
            this.samples = samples.Where(x => x.IsNotMissing());
        }

        /// <summary>
        /// Gets the rain data scale.
        /// </summary>
        /// <value>
        /// The rain data scale.
        /// </value>
        public double RainDataScale { get; }

        /// <inheritdoc />
        protected override DataSample<TValue>[] GetRawSamples<TValue>()
        {
            // OfType keeps only samples whose runtime type is DataSample<TValue>; asking for any
            // other value type gives an empty array rather than an error.
            return this.samples.OfType<DataSample<TValue>>().ToArray();
        }
    }
}
