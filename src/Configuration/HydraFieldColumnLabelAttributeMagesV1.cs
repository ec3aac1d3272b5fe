namespace FendaVia.Influx.Hydra.Configuration
{
    using System;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Allow definition of CSV data field column label.
    /// </summary>
    [SuppressMessage(
        "StyleCop.CSharp.DocumentationRules",
        "SA1649:File name must match first type name",
        Justification = "MA V1 have suffix too")]
    [AttributeUsage(AttributeTargets.Property)]
    public class HydraFieldColumnLabelAttributeMagesV1 : Attribute
    {
        /// <summary>
        /// When normalize is true, the column value goes through the normalization service before
        /// it is used. Node references such as NOEUD_AMONT set it.
        /// </summary>
        public HydraFieldColumnLabelAttributeMagesV1(string columnLabel, bool normalize = false)
        {
            this.ColumnLabel = columnLabel;
            this.Normalize = normalize;
        }

        /// <summary>
        /// Gets the label of the column.
        /// </summary>
        /// <value>The column label.</value>
        public string ColumnLabel { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this <see cref="HydraFieldColumnLabelAttributeMagesV1" /> is normalize.
        /// </summary>
        /// <value><c>true</c> if normalize; otherwise, <c>false</c>.</value>
        public bool Normalize { get; private set; }
    }
}
