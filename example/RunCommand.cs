using FendaVia.Influx.Hosting;

namespace Hydra.Example;

public static class RunCommand
{
    public static int Run(StandInHost host, string[] args, TextWriter output) => throw new NotImplementedException();
}
