// Stand-in for the host platform (not the real host): a condition on a time series that tells
// whether a boundary applies at a time of forecast.
using FendaVia.Em2s.TimeSeries;

namespace FendaVia.Em2s
{
    /// <summary>How the value of the condition series is compared with the threshold.</summary>
    public enum BoundaryConditionOperator
    {
        NotEqual,
        Equal,
        GreaterThan,
        GreaterThanOrEqual,
        LessThan,
        LessThanOrEqual,
    }

    /// <summary>
    /// Applies when the last valid value of <see cref="TimeSeries"/> at or before the time of
    /// forecast compares true with <see cref="Threshold"/> (by default: is not 0).
    /// </summary>
    public class BoundaryConditionalTimeSeries
    {
        public ScalarTimeSeries TimeSeries { get; set; }

        public BoundaryConditionOperator Operator { get; set; } = BoundaryConditionOperator.NotEqual;

        public double Threshold { get; set; }

        /// <summary>False without a series or without a valid value at or before the time of forecast.</summary>
        public bool IsApplicable(DateTime timeOfForecast)
        {
            var sample = TimeSeries?.GetValidDataSample(timeOfForecast);
            if (sample == null)
            {
                return false;
            }

            return Operator switch
            {
                BoundaryConditionOperator.Equal => sample.Value == Threshold,
                BoundaryConditionOperator.NotEqual => sample.Value != Threshold,
                BoundaryConditionOperator.GreaterThan => sample.Value > Threshold,
                BoundaryConditionOperator.GreaterThanOrEqual => sample.Value >= Threshold,
                BoundaryConditionOperator.LessThan => sample.Value < Threshold,
                BoundaryConditionOperator.LessThanOrEqual => sample.Value <= Threshold,
                _ => false,
            };
        }
    }
}
