/*
 * Fills in default quantities on hydraulic branches whose level, flow or speed time series has no
 * quantity yet. Configure runs one pass that picks those branches from the context, looks up the
 * three standard quantities once, hands each to the matching series and passes every touched
 * branch to UpdateEntity.
 */
using System.Linq;
using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;
using FendaVia.Em2s.TimeSeries.Converters;
using FendaVia.Influx.AutoConfigurators;
using FendaVia.Influx.Hydra.Entities;

namespace FendaVia.Influx.Hydra.Configuration;

public sealed class HydraBranchAutoConfigurator : IConfigurationVersionAutoConfigurator
{
    public void Configure(IAutoConfigurationVersionContext context)
    {
        FillHydraBranchDefaultQuantities(context);
    }

    private void FillHydraBranchDefaultQuantities(IAutoConfigurationVersionContext context)
    {
        var branches = context.Entities.OfType<HydraBranch>().Where(branch =>
            branch.LevelTimeSeries.Quantity == null || branch.FlowTimeSeries.Quantity == null ||
            branch.SpeedTimeSeries.Quantity == null);

        if (!branches.Any())
            return;

        var levelQuantity = context.GetQuantity(StandardQuantities.WaterLevel);
        var flowQuantity = context.GetQuantity(StandardQuantities.Flow);
        var velocityQuantity = context.GetQuantity(StandardQuantities.OpenChannelFlowForCinematicVelocity);

        // If any one of the three quantities cannot be found, no branch is changed at all, even
        // series whose own quantity was found.
        if (levelQuantity == null || flowQuantity == null || velocityQuantity == null) return;

        branches.ForEach(branch =>
        {
            branch.LevelTimeSeries.AssignStandardQuantityIfNotConfigured(() => levelQuantity);
            branch.FlowTimeSeries.AssignStandardQuantityIfNotConfigured(() => flowQuantity);
            branch.SpeedTimeSeries.AssignStandardQuantityIfNotConfigured(() => velocityQuantity);

            // Every selected branch is updated, even one where only a single series lacked its
            // quantity.
            context.UpdateEntity(branch);
        });
    }
}
