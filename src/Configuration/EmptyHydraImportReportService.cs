/*
 * A do-nothing implementation of IHydraImportReportService: both Report overloads discard their
 * arguments and ExportReport returns null, so any caller printing the report must handle a null
 * text.
 */
using FendaVia.Influx.Hydra.Configuration;

using System.Diagnostics.CodeAnalysis;
using FendaVia.Em2s;
namespace FendaVia.Influx.Hydra.Configuration
{
    public class EmptyHydraImportReportService : IHydraImportReportService
    {
        [ExcludeFromCodeCoverage]
        public void Report(string metricKey, string message = null)
        {
        }

        [ExcludeFromCodeCoverage]
        public void Report(string metricKey, int value)
        {
        }

        [ExcludeFromCodeCoverage]
        public string ExportReport()
        {
            return null;
        }
    }
}
