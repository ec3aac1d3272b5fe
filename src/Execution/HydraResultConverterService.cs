/*
 * Converts raw Hydra per-element results into element result series for a hydraulic read query.
 * For each requested result type, ConvertRunResult chooses which links and nodes apply and which
 * raw field (G1 to G4) or derived value feeds them. The link and node converters then fetch each
 * element's raw results and map them to time values. They resample those values onto the report
 * grid from the resampling option and round them with a precision chosen by result type. Elements
 * with no raw results produce no series.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using FendaVia.Em2s;
using FendaVia.Influx.Hydra.Entities;
using FendaVia.Influx.Hydra.Project;
using FendaVia.Influx.Model.Hydraulic;
using FendaVia.Influx.Model.Hydraulic.Execution;
using FendaVia.Influx.TimeSeries;

namespace FendaVia.Influx.Hydra.Execution
{
    public class HydraResultConverterService : IHydraResultConverterService
    {
        internal static readonly TraceSource Trace = Consts.CreateTraceSource();

        #region IHydraResultConverterService methods

        public IList<HydraulicModelElementResults> ConvertRunResult(
            HydraulicReadResultQuery query,
            HydraRunElementResults hydraResults,
            HydraRunResamplingOption resamplingOption)
        {
            var result = new List<HydraulicModelElementResults>();
            // Only Hydra models are accepted; any other model type throws before any element is
            // converted.
            if (query.Model is not HydraModel hydraModel)
                throw new ArgumentException("Unexpected model type found for query model.");

            // The MagesV1 flag changes both the result id a link reads from and how EflowVqObs
            // values are derived.
            var isMagesV1Model = hydraModel.MagesV1Model;

            foreach (var observationElement in query.Elements)
            {
                switch (observationElement.Type)
                {
                    case HydraulicModelResultType.Flow:
                        // Flow reads G1 for every requested link and node.
                        result.AddRange(ConvertHydraLinkResult(observationElement.Links, hydraResults, (_, r) => r.G1, observationElement.Type, resamplingOption, isMagesV1Model));
                        result.AddRange(ConvertHydraNodeResult(observationElement.Nodes, hydraResults, r => r.G1, observationElement.Type, resamplingOption));
                        break;
                    case HydraulicModelResultType.Level:
                        // Level is produced only for valve links, as an opening fraction computed
                        // from G4 and the valve elevations; other links and all nodes get no Level
                        // series.
                        var valvedLinks = from l in observationElement.Links
                                          where l.Type == LinkType.Valve
                                          select l;
                        if (valvedLinks.Any())
                        {
                            result.AddRange(ConvertHydraLinkResult(valvedLinks, hydraResults, (l, r) => ComputeOpeningPercentage(r.G4, l), observationElement.Type, resamplingOption, isMagesV1Model));
                        }
                        break;
                    case HydraulicModelResultType.Velocity:
                    {
                        // Velocity reads G3 for non-valve links only; no node series are produced.
                        result.AddRange(ConvertHydraLinkResult(observationElement.Links.Where(l => l.Type != LinkType.Valve), hydraResults, (_, r) => r.G3, observationElement.Type, resamplingOption, isMagesV1Model));
                        break;
                    }
                    case HydraulicModelResultType.EflowVqObs:
                    {
                        // Equipment links report G3 directly.
                        result.AddRange(ConvertHydraLinkResult(observationElement.Links.Where(l => l.IsEquipment), hydraResults, (l, r) => r.G3, observationElement.Type, resamplingOption, isMagesV1Model));

                        // For other links, MagesV1 models always derive G1 / G3 * length, using 0
                        // when G3 is 0. Otherwise, pipes other than the pressure-free type take
                        // G4, and pressure-free pipes use the same derived value. For example, G1
                        // = 2, G3 = 4 and length 10 give 5.
                        var velocity = isMagesV1Model ? (Func<Link, HydraRunElementResult, double>)((l, r) => r.G3 == 0 ? 0 : r.G1 / r.G3 * l.Length) : ((l, r) => l.GetPipeType() != Consts.ExtendedPropertyHydraPipeWithoutPressure ? r.G4 : r.G3 == 0 ? 0 : r.G1 / r.G3 * l.Length);
                        result.AddRange(ConvertHydraLinkResult(observationElement.Links.Where(l => !l.IsEquipment), hydraResults, velocity, observationElement.Type, resamplingOption, isMagesV1Model));
                        // Only junction nodes get an EflowVqObs series, read from G3.
                        result.AddRange(ConvertHydraNodeResult(observationElement.Nodes.Where(n => n.Type == NodeType.Junction), hydraResults, r => r.G3, observationElement.Type, resamplingOption));
                        break;
                    }
                    case HydraulicModelResultType.Pressure:
                        result.AddRange(ConvertHydraLinkResult(observationElement.Links, hydraResults, (_, r) => r.G2, observationElement.Type, resamplingOption, isMagesV1Model));
                        // Repeated node entries are collapsed by Distinct, using Node's equality,
                        // so they yield one Pressure series.
                        result.AddRange(ConvertHydraNodeResult(observationElement.Nodes.Distinct(), hydraResults, r => r.G2, observationElement.Type, resamplingOption));
                        break;
                    case HydraulicModelResultType.PressureObs:
                    {
                        // PressureObs reads G4 for links only.
                        result.AddRange(ConvertHydraLinkResult(observationElement.Links, hydraResults, (_, r) => r.G4, observationElement.Type, resamplingOption, isMagesV1Model));
                        break;
                    }
                    default:
                        // Unsupported types are logged and skipped, so the other elements are
                        // still converted.
                        Trace.TraceWarning($"Unsupported result type {observationElement.Type}");
                        break;
                }
            }

            return result;
        }

        /// <summary>
        /// Results are looked up by node id and reported under that same id; nodes with null or
        /// empty raw results are skipped.
        /// </summary>
        internal IList<HydraulicModelElementResults> ConvertHydraNodeResult(
            IEnumerable<Node> nodes, HydraRunElementResults hydraResults,
            Func<HydraRunElementResult, double> expression,
            HydraulicModelResultType type,
            HydraRunResamplingOption resamplingOption)
        {
            var result = new List<HydraulicModelElementResults>();
            var roundingPrecision = GetRoundingPrecision(type);

            foreach (var node in nodes)
            {
                var rawResults = hydraResults.GetResults(node.Id);
                if (rawResults is { Count: > 0 })
                {
                    var observationElementResults = new HydraulicModelElementResults(node.Id, type);
                    // No maxGap is passed, so every gap between raw samples is bridged by
                    // interpolation.
                    var dataResampled = HydraResamplingHelper.ResampleData(rawResults.Select(r => TimeValue<double>.Create(r.Date, expression.Invoke(r))),
                        resamplingOption.StartTime,
                        resamplingOption.EndTime,
                        resamplingOption.ReportStep);

                    
                    observationElementResults.Values.AddRange(RoundTimeValues(dataResampled, roundingPrecision));

                    result.Add(observationElementResults);
                }
            }

            return result;
        }

        /// <summary>
        /// Works like the node converter, except that the expression also receives the link, and
        /// the series is always reported under link.Id even when the raw results are read from
        /// another id.
        /// </summary>
        internal IList<HydraulicModelElementResults> ConvertHydraLinkResult(
            IEnumerable<Link> links,
            HydraRunElementResults hydraResults,
            Func<Link, HydraRunElementResult, double> expression,
            HydraulicModelResultType type,
            HydraRunResamplingOption resamplingOption,
            bool isMagesV1Model)
        {
            var result = new List<HydraulicModelElementResults>();

            var roundingPrecision = GetRoundingPrecision(type);

            foreach (var link in links)
            {
                // In MagesV1 models, non-equipment links other than pressure-free pipes read
                // results stored under their upstream node id; every other link reads under its
                // own id.
                var nodeId = (isMagesV1Model && !link.IsEquipment && link.GetPipeType() != Consts.ExtendedPropertyHydraPipeWithoutPressure) ? link.UpstreamNodeId : link.Id;
                var rawResults = hydraResults.GetResults(nodeId);
                if (rawResults is { Count: > 0 })
                {
                    var observationElementResults = new HydraulicModelElementResults(link.Id, type);
                    var dataResampled = HydraResamplingHelper.ResampleData(rawResults.Select(r => TimeValue<double>.Create(r.Date, expression.Invoke(link, r))),
                        resamplingOption.StartTime,
                        resamplingOption.EndTime,
                        resamplingOption.ReportStep);
            
                    observationElementResults.Values.AddRange(RoundTimeValues(dataResampled, roundingPrecision));

                    result.Add(observationElementResults);
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the opening as a fraction between invert and roof, measured from the invert for
        /// upward clearing and from the roof otherwise. For example, invert 10, roof 12 and value
        /// 11.5 give 0.75 upward and 0.25 otherwise. Roof, invert and clearing mode must all be
        /// set, because .Value on an empty nullable throws.
        /// </summary>
        private static double ComputeOpeningPercentage(double value, Link link)
        {
            var roofElevation = link.GetRoofElevation().Value;
            var invertElevation = link.GetInvertElevation().Value;

            var openingPercentage = link.GetClearingModeType().Value == ClearingMode.UpwardClearing
                ? (value - invertElevation) / (roofElevation - invertElevation)
                : (roofElevation - value) / (roofElevation - invertElevation);

            // Equal roof and invert elevations divide by zero; the resulting infinity or NaN is
            // reported as 0.
            return (double.IsInfinity(openingPercentage) || double.IsNaN(openingPercentage))
                ? 0
                : openingPercentage;
        }

        /// <summary>
        /// Flow is rounded to three digits, the pressure, velocity and observation types to two,
        /// and Level and any other type to the default precision.
        /// </summary>
        private static int GetRoundingPrecision(HydraulicModelResultType hydraulicModelResultType)
        {
            switch (hydraulicModelResultType)
            {
                case HydraulicModelResultType.Flow:
                    return Consts.RoundPrecisionThreeDigits;
                case HydraulicModelResultType.Pressure:
                case HydraulicModelResultType.Velocity:
                case HydraulicModelResultType.EflowVqObs:
                case HydraulicModelResultType.PressureObs:
                    return Consts.RoundPrecisionTwoDigits;
                case HydraulicModelResultType.Level:
                    return Consts.RoundPrecision;
                default:
                    return Consts.RoundPrecision;
            }
        }

        /// <summary>
        /// Midpoints round away from zero, so 2.125 at two digits gives 2.13 rather than the
        /// banker's-rounding result of 2.12.
        /// </summary>
        private static IEnumerable<TimeValue<double>> RoundTimeValues(IEnumerable<TimeValue<double>> dataResampled, int roundingPrecision)
        {
            return dataResampled.Select(timeValue => TimeValue<double>.Create(timeValue.Time, Math.Round(timeValue.Value, roundingPrecision, MidpointRounding.AwayFromZero)));
        }

        #endregion IHydraResultConverterService methods
    }
}
