using FendaVia.Influx.Hosting;

namespace Hydra.Example;

public static class ImportCommands
{
    public static int Import(StandInHost host, string[] args, TextWriter output) => throw new NotImplementedException();
    public static int Synchronize(StandInHost host, string[] args, TextWriter output) => throw new NotImplementedException();
}
