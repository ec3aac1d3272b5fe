namespace FendaVia.Influx.Hydra.Execution
{
    /// <summary>
    /// Dry weather inflow computation data
    /// </summary>
    public class HydraDryWeatherInflow
	{
		/// <summary>
		/// Gets or sets the name of the area.
		/// </summary>
		/// <value>The name of the area.</value>
		public string AreaName { get; set; }

		/// <summary>
		/// Gets or sets the waste water reference volume, in cubic meters.
		/// </summary>
		/// <value>The waste water reference volume, in cubic meters.</value>
		public double WasteWaterReferenceVolume { get; set; }

		/// <summary>
		/// Gets or sets the waste water scaling ratio, in percent.
		/// </summary>
		/// <value>The waste water scaling ratio, in percent.</value>
		public double WasteWaterScalingRatio { get; set; }

		/// <summary>
		/// Gets or sets the infiltration water reference volume.
		/// </summary>
		/// <value>The infiltration water reference volume, in cubic meters.</value>
		public double InfiltrationWaterReferenceVolume { get; set; }

		/// <summary>
		/// Gets or sets the infiltration water scaling ratio, in percent.
		/// </summary>
		/// <value>The infiltration water scaling ratio, in percent.</value>
		public double InfiltrationWaterScalingRatio { get; set; }
	}
}
