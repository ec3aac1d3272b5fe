using FendaVia.Influx.Hosting;

namespace Hydra.Example;

public static class ConfiguratorCommand
{
    public static int PrintFormsAndTree(StandInHost host, TextWriter output) => throw new NotImplementedException();
}
