/*
 * A valve of the Hydra model with a clearing mode that decides which geometric bound counts as
 * fully open and which as fully closed. The mode is also copied across when model fields are
 * updated.
 */
using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;
using FendaVia.Influx.Model.Hydraulic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace FendaVia.Influx.Hydra.Entities;

[LocalizableDisplayName(typeof(HydraResources), nameof(HydraResources.HydraValve))]
[DataContract(Namespace = Consts.DataContractNamespace)]
public class HydraValve : ModelValve
{
    [DataMember]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(HydraResources), nameof(HydraResources.ValveType))]
    [Required]
    public ClearingMode Type { get; set; }

    /// <summary>
    /// With upward clearing, the valve is 100% open at Roof. With downward clearing, it is 100%
    /// open at Invert. Any other mode returns null. For example, with Invert 2.0 and Roof 3.5,
    /// upward clearing gives 3.5 here and 2.0 for the zero-percent position.
    /// </summary>
    public double? HundredPercentOpenPosition
    {
        get
        {
            if (this.Type == ClearingMode.UpwardClearing)
            {
                return this.Roof;
            }
            else if (this.Type == ClearingMode.DownwardClearing)
            {
                return this.Invert;
            }
            else
            {
                return null;
            }
        }
    }

    /// <summary>
    /// This mirrors the property above with Roof and Invert swapped, so the two positions always
    /// sit at opposite bounds.
    /// </summary>
    public double? ZeroPercentOpenPosition
    {
        get
        {
            if (this.Type == ClearingMode.UpwardClearing)
            {
                return this.Invert;
            }
            else if (this.Type == ClearingMode.DownwardClearing)
            {
                return this.Roof;
            }
            else
            {
                return null;
            }
        }
    }

    /// <summary>
    /// This keeps the base change flag and sets it to true when the clearing mode differs. It
    /// expects entity to be a HydraValve, because Type is read from the cast result.
    /// </summary>
    public override bool UpdateModelFields(ModelEquipment entity)
    {
        bool result = base.UpdateModelFields(entity);

        HydraValve castedHydraValveEquipment = entity as HydraValve;
        if (this.Type != castedHydraValveEquipment.Type)
        {
            this.Type = castedHydraValveEquipment.Type;
            result = true;
        }

        return result;
    }
}
