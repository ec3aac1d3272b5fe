using System;
using FendaVia.Em2s;

namespace FendaVia.Influx.Hydra.Project
{
	/// <summary>
	/// Represents a hydra element result at a given date and time.
	/// </summary>
	public class HydraRunElementResult
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="HydraRunElementResult"/> class.
		/// </summary>
		/// <param name="elementIdentifier">The element identifier.</param>
		/// <param name="date">The date.</param>
		/// <param name="g1">The g1.</param>
		/// <param name="g2">The g2.</param>
		/// <param name="g3">The g3.</param>
		/// <param name="g4">The g4.</param>
		public HydraRunElementResult(string elementIdentifier, DateTime date, double g1, double g2, double g3, double g4)
		{
			// The date must be UTC with no milliseconds, which is why the reader truncates
			// milliseconds before building results.
			ValidationHelper.HasNoMillisecond(date);
			ValidationHelper.IsUtcDateTime(date);
			ValidationHelper.IsNotNullOrWhiteSpace(elementIdentifier);

			Date = date;
			ElementIdentifier = elementIdentifier;

			G1 = g1;
			G2 = g2;
			G3 = g3;
			G4 = g4;
		}

		/// <summary>
		/// Gets the result identifier.
		/// </summary>
		/// <value>
		/// The result identifier.
		/// </value>
		public string ElementIdentifier { get; }

		/// <summary>
		/// Gets the date and time of result.
		/// </summary>
		/// <value>
		/// The date of result.
		/// </value>
		public DateTime Date { get; }

		/// <summary>
		/// Gets the g1.
		/// </summary>
		/// <value>
		/// The g1.
		/// </value>
		public double G1 { get; }

		/// <summary>
		/// Gets the g2.
		/// </summary>
		/// <value>
		/// The g2.
		/// </value>
		public double G2 { get; }

		/// <summary>
		/// Gets the g3.
		/// </summary>
		/// <value>
		/// The g3.
		/// </value>
		public double G3 { get; }

		/// <summary>
		/// Gets the g4.
		/// </summary>
		/// <value>
		/// The g4.
		/// </value>
		public double G4 { get; }
	}
}
