using System.Collections.Generic;
using System.Linq;
using System.Text;
using FendaVia.Em2s;
using FendaVia.Influx.Model.Hydraulic.Execution;
using FendaVia.Influx.TimeSeries;

namespace FendaVia.Influx.Hydra.Project.Input.InitialConditions
{
	/// <summary>
	/// Hydra storage tank initialization file writer.
	/// </summary>
	public class HydraStorageTankInitWriter : IHydraStorageTankInitWriter
	{
		private const string NoDataName = "No_data";

		/// <summary>
		/// Writes storage tank initialization conditions.
		/// </summary>
		/// <param name="storageTankInitConditions">The storage tank initialization conditions.</param>
		/// <returns>
		/// The generated text configuration.
		/// </returns>
		public string Write(IList<HydraulicModelElementBoundariesInput> storageTankInitConditions)
		{
			ValidationHelper.IsNotNull(storageTankInitConditions);

			var builder = new StringBuilder();

			foreach (var condition in storageTankInitConditions)
			{
				// Only the first value of each series is used as the start level.
				TimeValue<double> firstValue = condition.Values.FirstOrDefault();

				// Manage empty initial conditions
				var valueStr = firstValue == null
					? NoDataName
					: firstValue.Value.ToString("0.00", Consts.HydraCulture);

				// One line per tank: the id, five spaces, and the level with two decimals, e.g.
				// "T1     2.35".
				builder.AppendLine("{0}     {1}", condition.ModelElementId, valueStr);
			}

			return builder.ToString();
		}
	}
}
