/*
 * Carries one catchment's rain series together with the sub-model used to group it and the name
 * written as its block header.
 */
using FendaVia.Influx.TimeSeries;
using System.Collections.Generic;

namespace FendaVia.Influx.Hydra.Project
{
    public class HydraStandardRainWriterContext
    {
        public string SubModel { get; }

        public string CatchmentName { get; }

        public IList<TimeValue<double>> Values { get; }

        public HydraStandardRainWriterContext(string subModel, string catchmentName, IList<TimeValue<double>> values)
        {
            SubModel = subModel;
            CatchmentName = catchmentName;
            Values = values;
        }
    }
}
