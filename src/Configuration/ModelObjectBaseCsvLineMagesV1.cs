namespace FendaVia.Influx.Hydra.Configuration;

using System;
using System.ComponentModel.DataAnnotations;
using FendaVia.Influx.Hydra.Project;

/// <summary>
/// Base of the MagesV1 CSV rows (columns MODELE, ELEMENT, NOM); identifiers are scoped by sub-model
/// and element type, so equal names in different sub-models or types stay distinct.
/// </summary>
public abstract class ModelObjectBaseCsvLineMagesV1
{
    [HydraFieldColumnLabelAttributeMagesV1("MODELE", true)]
    [Required]
    public string SubModel { get; set; }

    [HydraFieldColumnLabelAttributeMagesV1("ELEMENT", false)]
    [Required]
    public string Element { get; set; }

    [HydraFieldColumnLabelAttributeMagesV1("NOM", true)]
    [Required]
    public string Name { get; set; }

    public string UniqueIdentifier => this.GetUniqueIdentifierFromName(this.Name);

    /// <summary>
    /// An unknown or empty ELEMENT gives HydraType.Unknown.
    /// </summary>
    public HydraType GetHydraType()
    {
        _ = Enum.TryParse<HydraType>(this.Element, out HydraType hydraType);

        return hydraType;
    }

    /// <summary>
    /// Identifier of an element referenced by name, e.g. SubModel "M1", type "NOD" and name "N12"
    /// give "M1_NOD_N12". Null or empty names stay as they are.
    /// </summary>
    protected string GetReferencedUniqueIdentifierFromName(string name, string elementType)
    {
        if (string.IsNullOrEmpty(name))
        {
            return name;
        }

        return $"{this.SubModel}_{elementType}_{name}";
    }

    /// <summary>
    /// Same pattern, with the type taken from the ELEMENT column.
    /// </summary>
    protected string GetUniqueIdentifierFromName(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            return name;
        }

        return $"{this.SubModel}_{this.GetHydraType()}_{name}";
    }
}
