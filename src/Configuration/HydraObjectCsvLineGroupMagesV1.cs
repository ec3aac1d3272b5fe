/*
 * Holds the rows that share one grouping key, as produced by the base reader's GroupLines.
 */
using FendaVia.Em2s;

namespace FendaVia.Influx.Hydra.Configuration
{
    public class HydraObjectCsvLineGroupMagesV1<THydraObject> where THydraObject : ModelObjectBaseCsvLineMagesV1
    {
        public HydraObjectCsvLineGroupMagesV1(string groupingKey, IEnumerable<THydraObject> lines)
        {
            GroupingKey = groupingKey;
            Lines = lines;
        }

        /// <summary>
        /// Key that is used for the grouping.
        /// </summary>
        public string GroupingKey { get; set; }

        /// <summary>
        /// Rows keep the order in which they appeared in the file.
        /// </summary>
        public IEnumerable<THydraObject> Lines { get; set; }
    }
}
