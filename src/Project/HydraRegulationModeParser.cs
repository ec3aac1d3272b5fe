using System;

namespace FendaVia.Influx.Hydra.Project
{
	/// <summary>
	/// Regulation modes supported by Hydra.
	/// </summary>
	public static class HydraRegulationModeParser
	{
		/// <summary>
		/// Parse regulation mode from a value.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <returns>Hydra regulation mode.</returns>
		public static HydraRegulationMode Parse(string value)
		{
			// Only the exact strings "0", "1" and "2" are accepted; padded or null input falls
			// through to the exception.
			if (value == "0")
				return HydraRegulationMode.NoRegulation;

			if (value == "1")
				return HydraRegulationMode.Elevation;

			if (value == "2")
				return HydraRegulationMode.Discharge;

			throw new InvalidOperationException("Unknown regulation mode " + value);
		}
	}
}
