using FendaVia.Influx.Hosting;
using FendaVia.Influx.Hydra;
using Microsoft.Extensions.Configuration;

namespace Hydra.Example;

/// <summary>
/// The host's part: reads the settings, starts HydraModule in the stand-in host and hands it back.
/// Relative directories of the settings are taken from the current directory.
/// </summary>
public static class ExampleHost
{
    public static StandInHost Start(IDictionary<string, string> overrides = null)
    {
        var settings = new ConfigurationBuilder()
            .AddJsonFile(Path.Combine(AppContext.BaseDirectory, "appsettings.json"))
            .AddInMemoryCollection(overrides ?? new Dictionary<string, string>())
            .Build();
        foreach (var key in new[] { "Influx:DataDirectory", "Influx:WorkingDirectory" })
        {
            settings[key] = Path.GetFullPath(settings[key]);
        }

        // Profiles may name files shipped beside the example (the solver stand-in).
        foreach (var profile in settings.GetSection("ComputeManager:ExecutableProfiles").GetChildren())
        {
            profile.Value = profile.Value?.Replace("{BaseDirectory}", AppContext.BaseDirectory.TrimEnd('/'));
        }

        var host = new StandInHost(settings);
        host.Start(new HydraModule());
        host.VerifyRegistrations();
        return host;
    }
}
