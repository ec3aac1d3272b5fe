namespace FendaVia.Influx.Hydra.Configuration;

using System;

/// <summary>
/// Maps a property of a standard CSV line to the column with this label.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public class HydraFieldColumnLabelAttribute : Attribute
{
    /// <summary>
    /// When normalize is true, the string value goes through the normalization service before it is
    /// set (identifiers and node references).
    /// </summary>
    public HydraFieldColumnLabelAttribute(string columnLabel, bool normalize = false)
    {
        this.ColumnLabel = columnLabel;
        this.Normalize = normalize;
    }

    /// <summary>
    /// Gets the label of the column.
    /// </summary>
    public string ColumnLabel { get; private set; }

    /// <summary>
    /// Gets a value indicating whether the value is normalized.
    /// </summary>
    public bool Normalize { get; private set; }
}
