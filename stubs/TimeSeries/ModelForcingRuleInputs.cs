// Stand-in for the host platform (not the real host): the inputs a forcing rule reads its values from.
using FendaVia.Em2s.TimeSeries;
using FendaVia.Influx.Entities;

namespace FendaVia.Influx.Model.Hydraulic
{
    /// <summary>The value source of a forcing rule (ModelForcingRuleBase.Input).</summary>
    public abstract class ModelForcingRuleInputBase
    {
        /// <summary>The samples of the input over the query window (see <see cref="ModelInputDataQuery"/>).</summary>
        public abstract IList<DataSample<double>> GetDataSamples(ModelInputDataQuery query);
    }

    /// <summary>A constant value.</summary>
    public class ModelForcingRuleFixedValueInput : ModelForcingRuleInputBase
    {
        public double FixedValue { get; set; }

        /// <summary>One sample at the window start (raw read) or one per step time (resampled read).</summary>
        public override IList<DataSample<double>> GetDataSamples(ModelInputDataQuery query)
        {
            ArgumentNullException.ThrowIfNull(query);
            var times = query.Resample ? query.GetStepTimes() : new[] { query.StartTime };
            return times.Select(t => new DataSample<double>(t, FixedValue)).ToArray();
        }
    }

    /// <summary>Values read from a mixed input of time series.</summary>
    public class ModelForcingRuleMixedInput : ModelForcingRuleInputBase
    {
        public ModelMixedInputDouble ModelMixedInput { get; set; } = new();

        public override IList<DataSample<double>> GetDataSamples(ModelInputDataQuery query) =>
            ModelMixedInput?.GetScalarDataSamples(query) ?? Array.Empty<DataSample<double>>();
    }
}
