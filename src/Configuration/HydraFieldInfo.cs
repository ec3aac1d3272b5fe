namespace FendaVia.Influx.Hydra.Configuration;

using System.Reflection;

/// <summary>
/// One column-to-property mapping of a standard CSV line, resolved from the column label attribute
/// and the Required attribute of the property.
/// </summary>
public class HydraFieldInfo
{
    public HydraFieldInfo(string columnLabel, bool isRequired, PropertyInfo propertyInfo, bool normalize)
    {
        this.ColumnLabel = columnLabel;
        this.IsRequired = isRequired;
        this.Property = propertyInfo;
        this.Normalize = normalize;
    }

    public string ColumnLabel { get; set; }

    public bool IsRequired { get; set; }

    public bool Normalize { get; set; }

    public PropertyInfo Property { get; set; }
}
