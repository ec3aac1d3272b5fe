/*
 * Base CSV row shared by model objects, holding the sub-model and element type columns and
 * building underscore-joined identifiers from them together with the object's name.
 */
using System;
using System.ComponentModel.DataAnnotations;
using FendaVia.Influx.Configuration;
using FendaVia.Influx.Hydra;
using FendaVia.Influx.Hydra.Project;

namespace FendaVia.Influx.Hydra.Configuration
{
    public abstract class ModelObjectBaseCsvLine
    {
        [HydraFieldColumnLabel("Modele", true)]
        [Required]
        public string SubModel { get; set; }

        [HydraFieldColumnLabel("Element", false)]
        [Required]
        public string Element { get; set; }

        public abstract string Name { get; set; }

        public string UniqueIdentifier => GetUniqueIdentifierFromName(Name);

        public HydraType GetHydraType()
        {
            // An Element value that does not parse leaves hydraType at the enum's default value,
            // so the identifier uses that default member name instead of failing.
            _ = Enum.TryParse<HydraType>(Element, out HydraType hydraType);

            return hydraType;
        }

        protected string GetReferencedUniqueIdentifierFromName(string name, string elementType)
        {
            if (string.IsNullOrEmpty(name))
            {
                return name;
            }

            // For example, sub-model M1, element type Nod and name 12 give M1_Nod_12; a null or
            // empty name is returned unchanged.
            return $"{SubModel}_{elementType}_{name}";
        }

        protected string GetUniqueIdentifierFromName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return name;
            }

            return $"{SubModel}_{GetHydraType()}_{name}";
        }
    }
}
