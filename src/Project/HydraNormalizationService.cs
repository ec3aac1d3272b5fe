/*
 * Normalizes an identifier by rejecting null and upper-casing it with current-culture rules.
 */
using FendaVia.Em2s;

namespace FendaVia.Influx.Hydra.Project
{
    /// <inheritdoc />
    public class HydraNormalizationService : IHydraNormalizationService
    {
        /// <inheritdoc />
        public string NormalizeIdentifier(string identifier)
        {
            ValidationHelper.IsNotNull(identifier);

            return identifier.ToUpper();
        }
    }
}
