/*
 * Collects import events keyed by metric name and renders them as a plain-text report. Each key
 * holds a list of optional messages: the list length is the count shown for that metric, and its
 * non-blank items become the detail lines. The constructor seeds every default metric, so those
 * metrics appear with a count of zero even if nothing is reported for them. Report with a message
 * appends one entry, while the integer overload appends that many null entries, which raise the
 * count without adding any text. Entries build up for the lifetime of the instance, because no
 * member removes them.
 */
using FendaVia.Influx.Hydra.Configuration;

using System.Collections.Generic;
using System.Text;
using FendaVia.Em2s;
namespace FendaVia.Influx.Hydra.Configuration
{
    public class HydraImportReportService : IHydraImportReportService
    {
        private readonly IDictionary<string, IList<string>> metrics;

        public HydraImportReportService()
        {
            this.metrics = new Dictionary<string, IList<string>>();

            this.InitDefaultMetrics();
        }

        public string ExportReport()
        {
            var builder = new StringBuilder();

            builder.AppendLine("-------------------------");
            builder.AppendLine("Hydra model import report");
            builder.AppendLine("-------------------------");
            builder.AppendLine();

            foreach (var metric in metrics)
            {
                // The count includes null and blank messages; for example, Report(key, 3) followed
                // by Report(key, "x") prints a count of 4 with a single detail line.
                builder.AppendLine($"## [{metric.Key}] : {metric.Value.Count}");

                foreach (var message in metric.Value)
                {
                    if (!string.IsNullOrWhiteSpace(message))
                    {
                        builder.AppendLine($"       - {message}");
                    }
                }

                builder.AppendLine();
            }

            return builder.ToString();
        }

        public void Report(string metricKey, string message)
        {
            ValidationHelper.IsNotNullOrWhiteSpace(metricKey);

            // Keys outside the seeded set are added the first time they are used, so they also
            // appear in the report.
            if (!metrics.ContainsKey(metricKey))
            {
                metrics.Add(metricKey, new List<string>());
            }

            metrics[metricKey].Add(message);
        }

        public void Report(string metricKey, int value)
        {
            // A zero or negative value adds nothing; each pass adds a null message, so only the
            // count grows.
            for (int i = 0; i < value; i++)
            {
                Report(metricKey, null);
            }
        }

        private void InitDefaultMetrics()
        {
            // The keys use the enum's general format ("g"), which gives the member name for a
            // defined value. String keys passed to Report must match that form to add to these
            // entries instead of creating new ones.
            metrics.Add(HydraImportReportMetric.ValidFile.ToString("g"), new List<string>());
            metrics.Add(HydraImportReportMetric.InvalidFile.ToString("g"), new List<string>());
            metrics.Add(HydraImportReportMetric.InvalidLine.ToString("g"), new List<string>());
            metrics.Add(HydraImportReportMetric.InvalidLineMissingRequired.ToString("g"), new List<string>());
            metrics.Add(HydraImportReportMetric.FoundCatchment.ToString("g"), new List<string>());
            metrics.Add(HydraImportReportMetric.FoundNode.ToString("g"), new List<string>());
            metrics.Add(HydraImportReportMetric.FoundLink.ToString("g"), new List<string>());
            metrics.Add(HydraImportReportMetric.FoundPump.ToString("g"), new List<string>());
            metrics.Add(HydraImportReportMetric.FoundWeir.ToString("g"), new List<string>());
            metrics.Add(HydraImportReportMetric.FoundValve.ToString("g"), new List<string>());
            metrics.Add(HydraImportReportMetric.FoundStorageTank.ToString("g"), new List<string>());
            metrics.Add(HydraImportReportMetric.AliasAdded.ToString("g"), new List<string>());
            metrics.Add(HydraImportReportMetric.SkippedAliasName.ToString("g"), new List<string>());
            metrics.Add(HydraImportReportMetric.SkippedStorageTank.ToString("g"), new List<string>());
            metrics.Add(HydraImportReportMetric.SkippedLink.ToString("g"), new List<string>());
            metrics.Add(HydraImportReportMetric.SkippedInjectableNode.ToString("g"), new List<string>());
            metrics.Add(HydraImportReportMetric.ValidPump.ToString("g"), new List<string>());
            metrics.Add(HydraImportReportMetric.ValidWeir.ToString("g"), new List<string>());
            metrics.Add(HydraImportReportMetric.ValidValve.ToString("g"), new List<string>());
            metrics.Add(HydraImportReportMetric.ValidStorageTank.ToString("g"), new List<string>());
            metrics.Add(HydraImportReportMetric.AddedEquipment.ToString("g"), new List<string>());
            metrics.Add(HydraImportReportMetric.DeletedEquipment.ToString("g"), new List<string>());
            metrics.Add(HydraImportReportMetric.UpdatedEquipment.ToString("g"), new List<string>());
        }
    }
}
