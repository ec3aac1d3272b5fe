namespace FendaVia.Influx.Hydra.Project;

/// <summary>
///     Normalize identifier using Hydrared rules.
///     This class is used to convert any language strings to valid Hydrared as identifiers
/// </summary>
public interface IHydraNormalizationService
{
    /// <summary>
    ///     Normalize identifier using Hydrared rules.
    ///     Method used to convert any language string to valid Hydrared as identifier
    /// </summary>
    /// <param name="identifier">The language string</param>
    /// <returns>Returned string is a valid Hydrared as identifier</returns>
    string NormalizeIdentifier(string identifier);
}
