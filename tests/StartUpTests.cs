/*
 * Checks that starting the example host registers each Hydra module piece: the run service for the
 * model type, the "Hydra" import service, a single system-hierarchy extender, the three export
 * definitions keyed by file name, and exactly one form builder, tree builder, auto-configurator
 * and validator.
 */
using FendaVia.Influx.Hierarchies;
using FendaVia.Influx.Hydra.Configuration;
using FendaVia.Influx.Hydra.Configuration.Export;
using FendaVia.Influx.Hydra.Entities;
using FendaVia.Influx.Hydra.Execution;
using Hydra.Example;
using Xunit;

namespace FendaVia.Influx.Hydra.Tests;

public class StartUpTests
{
    [Fact]
    public void ModuleStartsInTheHostAndEveryRegistrationResolves()
    {
        // ExampleHost.Start runs the life cycle and VerifyRegistrations (throws on a failed resolution).
        using var host = ExampleHost.Start();

        Assert.IsType<HydraModelRunService>(host.GetRunService(typeof(HydraModel)));
        // ImportServices maps the key to a type only, while CreateImportService on the next line
        // builds an instance of it.
        Assert.Equal(typeof(WpfHydraImportService), host.ImportServices["Hydra"]);
        Assert.IsType<WpfHydraImportService>(host.CreateImportService("Hydra"));
        Assert.IsType<HydraHierarchyBuilder>(Assert.Single(host.HierarchyService.GetExtenders(StandardHierarchies.System)));
        // Both sides are sorted, so the test does not depend on the order the definitions were
        // registered in.
        Assert.Equal(
            new[] { HydraBranchExportDefinition.FileName, HydraRtcConfigurationExportDefinition.FileName, HydraVariableConditionalTimeSeriesExportDefinition.FileName }.Order(),
            host.ExportManager.Definitions.Keys.Order());
        Assert.Equal(typeof(HydraConfigurationFormBuilder), Assert.Single(host.Configurator.FormMetadataBuilderTypes));
        Assert.Equal(typeof(HydraConfigurationTreeBuilder), Assert.Single(host.Configurator.TreeBuilderTypes));
        Assert.Equal(typeof(HydraBranchAutoConfigurator), Assert.Single(host.Configurator.AutoConfiguratorTypes));
        Assert.Equal(typeof(HydraValveEquipmentConstraintValidator), Assert.Single(host.ValidatorTypes));
    }
}
