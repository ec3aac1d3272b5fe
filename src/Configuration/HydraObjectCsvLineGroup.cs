/*
 * Holds one grouping key together with every parsed CSV line that shares it, as produced by
 * GroupLines in the base reader.
 */
namespace FendaVia.Influx.Hydra.Configuration;

using System.Collections.Generic;

public class HydraObjectCsvLineGroup<THydraObject>
    where THydraObject : ModelObjectBaseCsvLine
{
    public HydraObjectCsvLineGroup(string groupingKey, IEnumerable<THydraObject> lines)
    {
        this.GroupingKey = groupingKey;
        this.Lines = lines;
    }

    public string GroupingKey { get; set; }

    public IEnumerable<THydraObject> Lines { get; set; }
}
