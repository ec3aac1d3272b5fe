/*
 * Initial storage tank levels for a Hydra run. A model element holds a collection of conditions,
 * and each condition names a tank and carries a level input. Each condition validates itself: it
 * needs a name, a level input, and at least one input series in that level input.
 */
using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;
using FendaVia.Influx.Entities;
using FendaVia.Influx.Model.Hydraulic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;

namespace FendaVia.Influx.Hydra.Entities;

[DataContract(Namespace = Consts.DataContractNamespace)]
[LocalizableDisplayName(typeof(HydraResources), nameof(HydraResources.HydraStorageTankLevelInitialConditions))]
public class HydraStorageTankLevelInitialConditions : HydraulicModelElement
{
    public HydraStorageTankLevelInitialConditions()
    {
        // The collection starts empty, not null, so new instances can be filled at once.
        this.StorageTankLevelsInitialConditions = new Collection<HydraStorageTankLevelInitialCondition>();
    }

    [DataMember]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(HydraResources), nameof(HydraResources.StorageTankLevelsInitialConditionCollection))]
    public Collection<HydraStorageTankLevelInitialCondition> StorageTankLevelsInitialConditions { get; set; }
}

[DataContract(Namespace = Consts.DataContractNamespace)]
[LocalizableDisplayName(typeof(HydraResources), nameof(HydraResources.HydraStorageTankLevelInitialCondition))]
public class HydraStorageTankLevelInitialCondition : IContextualValidatableObject
{
    public HydraStorageTankLevelInitialCondition()
    {
        this.LevelInput = new HydraStorageTankLevelInitialConditionLevelInput();
    }

    [ConfigurationPersistable]
    [DataMember]
    [LocalizableDisplayName(typeof(HydraResources), nameof(HydraResources.StorageTankName))]
    public string Name { get; set; }

    [DataMember(Name = nameof(LevelInput))]
    [ConfigurationPersistable]
    [LocalizableDisplayName(typeof(HydraResources), nameof(HydraResources.LevelInput))]
    public HydraStorageTankLevelInitialConditionLevelInput LevelInput { get; set; }

    /// <summary>
    /// A missing name and a missing level input are reported separately. For example, an empty name
    /// with a null input yields two critical warnings. The early return stops the code from reading
    /// Inputs on a null level input.
    /// </summary>
    public void Validate(IObjectValidationContext context)
    {
        if (string.IsNullOrEmpty(Name))
        {
            context.AddError(
                new ObjectValidationError(
                    ObjectValidationErrorType.CriticalWarning,
                    HydraResources.NamesRequired));
        }

        if (LevelInput is null)
        {
            context.AddError(
                new ObjectValidationError(
                    ObjectValidationErrorType.CriticalWarning,
                    HydraResources.LevelInputRequired));

            return;
        }

        // A level input that exists but has no inputs gives a third kind of critical warning.
        if (!LevelInput.Inputs.Any())
        {
            context.AddError(
                new ObjectValidationError(
                    ObjectValidationErrorType.CriticalWarning,
                    HydraResources.LevelInputTimeSeriesRequired));
        }
    }
}

/// <summary>
/// This adds nothing to InitialConditionInput; it exists to carry its own display name and data
/// contract.
/// </summary>
[DataContract(Namespace = Consts.DataContractNamespace)]
[LocalizableDisplayName(typeof(HydraResources), nameof(HydraResources.TimeSeries))]
public class HydraStorageTankLevelInitialConditionLevelInput : InitialConditionInput
{
}
