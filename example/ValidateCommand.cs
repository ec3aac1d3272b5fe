using FendaVia.Influx.Hosting;

namespace Hydra.Example;

public static class ValidateCommand
{
    public static int Validate(StandInHost host, string[] args, TextWriter output) => throw new NotImplementedException();
}
