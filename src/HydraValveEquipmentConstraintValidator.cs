/*
 * Checks the valves of each Hydra model against the rectangular gates they are mapped to through
 * equipment constraints, adding a warning to the validation context for each property that
 * differs. Validate loads all valves, gates and constraints once and passes them to ValidateModel
 * for every model. ValidateModel keeps only that model's constraints, resolves each mapping to a
 * valve by external id and to a gate by mnemonic, and hands each matched pair to ValidateValve.
 * Mismatches never stop validation; they only produce warnings.
 */
namespace FendaVia.Influx.Hydra;

using System.Collections.Generic;
using System.Linq;
using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;
using FendaVia.Influx.Entities;
using FendaVia.Influx.Hydra.Entities;
using FendaVia.Influx.Model.Hydraulic;

public class HydraValveEquipmentConstraintValidator : IConfigurationVersionValidator
{
	public void Validate(IConfigurationVersionValidationContext context)
	{
		var hydraValves = context.EntityStore.GetAll<HydraValve>();
		var patrimonialEntities = context.EntityStore.GetAll<RectangularGate>();
		var equipmentConstraints = context.EntityStore.GetAll<EquipmentConstraints>();
		foreach (var model in context.EntityStore.GetAll<HydraModel>())
		{
			this.ValidateModel(
				context,
				model,
				hydraValves,
				patrimonialEntities,
				equipmentConstraints);
		}
	}

	/// <summary>
	/// The valve list holds valves of every model, so filtering by model id happens for each
	/// mapping.
	/// </summary>
	private void ValidateModel(
		IConfigurationVersionValidationContext context,
		HydraModel model,
		IReadOnlyList<HydraValve> modelValves,
		IReadOnlyList<RectangularGate> patrimonialEntities,
		IReadOnlyList<EquipmentConstraints> equipmentConstraints)
	{
		var constraints = equipmentConstraints
			.Where(e => e.ModelId == model.Id);
		foreach (var equipmentConstraint in constraints)
		{
			foreach (var mapping in equipmentConstraint.EquipmentConstraintHydraulicSingleElementRulesMapping)
			{
				// Only this model's valves are searched, so the same external id in another model
				// is not taken.
				var modelValve = modelValves.FirstOrDefault(v => v.ModelId == model.Id && v.ExternalId == mapping.ModelEntityIdentifier);
				// SingleOrDefault throws if two gates share a mnemonic, rather than picking one of
				// them.
				var patrimonialEntity = patrimonialEntities.SingleOrDefault(
					e => e.Mnemonic == mapping.PlantEntityMnemonic);
				// A mapping whose valve or gate is not found is skipped without a warning.
				if (modelValve != null && patrimonialEntity != null)
				{
					this.ValidateValve(
						context,
						modelValve,
						patrimonialEntity);
				}
			}
		}
	}

	/// <summary>
	/// Each check is independent, so one pair can yield up to five warnings, each formatted with
	/// the valve's external id and the gate's mnemonic.
	/// </summary>
	private void ValidateValve(
		IConfigurationVersionValidationContext context,
		HydraValve valve,
		RectangularGate patrimonialEntity)
	{
		if (valve.Invert != patrimonialEntity.LowInvert)
		{
			context.AddWarning(string.Format(HydraResources.ValveInvertMismatch, valve.ExternalId, patrimonialEntity.Mnemonic));
		}

		if (valve.Roof != patrimonialEntity.OrificeHeight)
		{
			context.AddWarning(string.Format(HydraResources.ValveRoofMismatch, valve.ExternalId, patrimonialEntity.Mnemonic));
		}

		if (!this.IsOpeningDirectionMatching(valve, patrimonialEntity))
		{
			context.AddWarning(string.Format(HydraResources.ValveOpeningDirectionMismatch, valve.ExternalId, patrimonialEntity.Mnemonic));
		}

		if (valve.HundredPercentOpenPosition != patrimonialEntity.HundredPercentOpenPosition)
		{
			context.AddWarning(string.Format(HydraResources.ValveHundredPercentOpenPositionMismatch, valve.ExternalId, patrimonialEntity.Mnemonic));
		}

		if (valve.ZeroPercentOpenPosition != patrimonialEntity.ZeroPercentOpenPosition)
		{
			context.AddWarning(string.Format(HydraResources.ValveZeroPercentOpenPositionMismatch, valve.ExternalId, patrimonialEntity.Mnemonic));
		}
	}

	/// <summary>
	/// Any valve type other than the two clearing modes counts as a mismatch and triggers a
	/// warning.
	/// </summary>
	private bool IsOpeningDirectionMatching(HydraValve valve, RectangularGate patrimonialEntity) => valve.Type switch
	{
		ClearingMode.UpwardClearing => patrimonialEntity.OpeningDirection == OpeningDirectionEnum.Up,
		ClearingMode.DownwardClearing => patrimonialEntity.OpeningDirection == OpeningDirectionEnum.Down,
		_ => false,
	};
}
