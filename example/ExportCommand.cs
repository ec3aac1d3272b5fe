using FendaVia.Influx.Hosting;

namespace Hydra.Example;

public static class ExportCommand
{
    public static int Export(StandInHost host, string[] args, TextWriter output) => throw new NotImplementedException();
}
