using System.Runtime.Serialization;
using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;
using static FendaVia.Em2s.DataContractConstants;

namespace FendaVia.Influx.Hydra.Entities
{
    /// <summary>
    /// Represents the time series prolongation limits
    /// </summary>
    [DataContract(Name = nameof(DataProlongationLimit), Namespace = InfluxHydraNamespace)]
    [LocalizableDisplayName(typeof(HydraResources), nameof(HydraResources.DataProlongationLimit))]
    public class DataProlongationLimit
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DataProlongationLimit" /> class.
        /// </summary>
        public DataProlongationLimit()
        {
            // Both limits default to ten minutes, so a limit object created without settings still
            // allows extending data by ten minutes before and after.
            this.Hindcast = System.TimeSpan.FromMinutes(10);
            this.Forecast = System.TimeSpan.FromMinutes(10);
        }

        /// <summary>
        /// Gets or sets the hindcast limit.
        /// </summary>
        [DataMember]
        [ConfigurationPersistable]
        [LocalizableDisplayName(typeof(HydraResources), nameof(HydraResources.HindcastProlongationLimit))]
        [PositiveValue(false)]
        public System.TimeSpan Hindcast { get; set; }

        /// <summary>
        /// Gets or sets the forecast limit.
        /// </summary>
        [DataMember]
        [ConfigurationPersistable]
        [LocalizableDisplayName(typeof(HydraResources), nameof(HydraResources.ForecastProlongationLimit))]
        [PositiveValue(false)]
        public System.TimeSpan Forecast { get; set; }
    }
}
