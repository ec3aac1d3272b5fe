/*
 * Describes how one CSV column maps onto a property: the column label, whether a value is
 * required, whether it is normalized, and the PropertyInfo to set. The label and normalize flag
 * mirror those of HydraFieldColumnLabelAttributeMagesV1, and all four stay writable after
 * construction.
 */
namespace FendaVia.Influx.Hydra.Configuration
{
    using System.Diagnostics.CodeAnalysis;
    using System.Reflection;

    [SuppressMessage(
        "StyleCop.CSharp.DocumentationRules",
        "SA1649:File name must match first type name",
        Justification = "MA V1 have suffix too")]
    public class HydraFieldInfoMagesV1
    {
        public HydraFieldInfoMagesV1(string columnLabel, bool isRequired, PropertyInfo propertyInfo, bool normalize)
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
}
