/*
 * Resamples a time series onto a regular grid between a start and an end time. Samples are sorted
 * by time. For each grid time, the first sample at or after it is found. An exact match is copied;
 * otherwise the value is linearly interpolated from the previous sample, or marked missing when
 * the gap between the two samples reaches maxGap.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using FendaVia.Em2s;
using FendaVia.Influx.TimeSeries;

namespace FendaVia.Influx.Hydra.Execution
{
    public static class HydraResamplingHelper
    {
        internal static readonly TraceSource Trace = Consts.CreateTraceSource();

        public static IEnumerable<TimeValue<double>> ResampleData(
            IEnumerable<TimeValue<double>> timeValues,
            DateTime startTime,
            DateTime endTime,
            TimeSpan timeStep,
            TimeSpan? maxGap = null)
        {
            // Empty input is returned as is, with no grid points.
            if (!timeValues.Any())
            {
                return timeValues;
            }

            var resultData = new List<TimeValue<double>>();
            var originalValues = timeValues.OrderBy(ds => ds.Time).ToArray();

            // The grid starts at startTime floored to a multiple of timeStep in ticks; for
            // example, 10:07 with a 5 minute step starts at 10:05. timeStep must be non-zero,
            // because its ticks are the divisor.
            var time = startTime.AddTicks(-(startTime.Ticks % timeStep.Ticks));
            var index = 0;
            while (time <= endTime)
            {
                TimeValue<double> timeValue = null;
                // index only moves forward across the whole loop, so each sample is passed over at
                // most once.
                while (index < originalValues.Length && originalValues[index].Time < time)
                {
                    index++;
                }

                // Past the last sample, one grid point carrying the last sample's value is added,
                // unless the result is empty or already ends at this time. The loop then stops, so
                // later grid times up to endTime get no values.
                if (index == originalValues.Length)
                {
                    var lastValue = resultData.LastOrDefault();
                    if (lastValue != null && lastValue.Time != time)
                    {
                        resultData.Add(TimeValue<double>.Create(time, originalValues[index - 1].Value));
                    }

                    break;
                }

                timeValue = originalValues[index];
                
                if (timeValue is not null)
                {
                    if (timeValue.Time == time) // no resample at this time
                    {
                        resultData.Add(timeValue);
                    }
                    else
                    {
                        TimeValue<double> previousValue = null;
                        if (index - 1 >= 0)
                        {
                            previousValue = originalValues[index - 1];
                        }

                        if (previousValue is not null)
                        {
                            // The gap is measured between the two samples on either side of the
                            // grid time. For example, with maxGap of 30 minutes, samples at 10:00
                            // and 10:40 give a missing value at 10:15, and a gap exactly equal to
                            // maxGap is also treated as missing.
                            if (maxGap is null || maxGap > timeValue.Time - previousValue.Time)
                            {
                                var interpolated = DataResamplingHelper.LinearlyInterpolate(time, previousValue, timeValue);
                                resultData.Add(interpolated);
                            }
                            else
                            {
                                // add missing
                                Trace.TraceWarning($"Impossible to resample samples {timeValue.Time} and {previousValue.Time} for step time {time}");
                                resultData.Add(TimeValue<double>.CreateMissing(time));
                            }
                        }
                        else
                        {
                            // not enough data to interpolate => take nearest
                            resultData.Add(TimeValue<double>.Create(time, timeValue.Value));
                        }
                    }
                }

                time = time.Add(timeStep);
            }

            return resultData;
        }
    }
}
