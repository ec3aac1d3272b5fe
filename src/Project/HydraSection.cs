using FendaVia.Influx.Model.Hydraulic;

namespace FendaVia.Influx.Hydra.Project
{
	/// <summary>
	/// Hydra section.
	/// Extends <see cref="NetworkElement"/> with Hydra specificities.
	/// </summary>
	public class HydraSection : NetworkElement
	{
		/// <summary>
		/// Gets or sets the invert.
		/// </summary>
		/// <value>The invert.</value>
		public double Invert { get; set; }
		/// <summary>
		/// Gets or sets the sub model.
		/// </summary>
		/// <value>The sub model.</value>
		public string SubModel { get; set; }
	}
}
