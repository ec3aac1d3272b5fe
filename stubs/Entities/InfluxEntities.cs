// Stand-in for the host platform (not the real host): the Influx entity bases (save hook, models),
// plant equipment (rectangular gates) and run schedulers.
using System.Runtime.Serialization;
using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Em2s.TimeSeries.Converters;
using FendaVia.Influx.Entities.Equipments;

namespace FendaVia.Influx.Entities
{
    /// <summary>
    /// Base of the Influx entities: an entity the host lets prepare itself when it is saved.
    /// </summary>
    [DataContract(Namespace = DataContractConstants.InfluxNamespace)]
    public abstract class InfluxEntityBase : EntityBase
    {
        /// <summary>Called by the host when the entity is saved.</summary>
        public void SaveInfluxEntity(IInfluxEntitySaveChangesContext context)
        {
            ArgumentNullException.ThrowIfNull(context);
            OnSaveInfluxEntity(context);
        }

        /// <summary>Entity specific preparation before the entity is saved.</summary>
        protected virtual void OnSaveInfluxEntity(IInfluxEntitySaveChangesContext context)
        {
        }

        /// <summary>
        /// Gives <paramref name="timeSeries"/> the quantity configured for
        /// <paramref name="standardQuantity"/> when it has none (nothing for a null series).
        /// </summary>
        protected static void ApplyQuantityIfNotSet(TimeSeriesBase timeSeries, StandardQuantities standardQuantity, IInfluxEntitySaveChangesContext context)
        {
            ArgumentNullException.ThrowIfNull(context);
            timeSeries.AssignStandardQuantityIfNotConfigured(() => context.GetQuantity(standardQuantity));
        }
    }

    /// <summary>
    /// Base of the models (hydraulic or other) the host runs.
    /// </summary>
    [DataContract(Namespace = DataContractConstants.InfluxNamespace)]
    public abstract class InfluxModelBase : InfluxEntityBase
    {
    }

    /// <summary>Direction in which a gate opens.</summary>
    public enum OpeningDirectionEnum
    {
        Unknown,
        Up,
        Down,
    }

    /// <summary>
    /// A rectangular gate of the plant, as described in the asset register.
    /// </summary>
    [DataContract(Namespace = DataContractConstants.InfluxNamespace)]
    public class RectangularGate : PlantEquipment
    {
        /// <summary>Gets or sets the elevation of the bottom of the opening.</summary>
        [DataMember]
        [ConfigurationPersistable]
        public double? LowInvert { get; set; }

        /// <summary>Gets or sets the elevation of the top of the opening.</summary>
        [DataMember]
        [ConfigurationPersistable]
        public double? OrificeHeight { get; set; }

        [DataMember]
        [ConfigurationPersistable]
        public OpeningDirectionEnum OpeningDirection { get; set; }

        /// <summary>Gets or sets the gate position when fully open.</summary>
        [DataMember]
        [ConfigurationPersistable]
        public double? HundredPercentOpenPosition { get; set; }

        /// <summary>Gets or sets the gate position when closed.</summary>
        [DataMember]
        [ConfigurationPersistable]
        public double? ZeroPercentOpenPosition { get; set; }
    }

    /// <summary>
    /// When a run configuration runs: every <see cref="Period"/>.
    /// </summary>
    [DataContract(Namespace = DataContractConstants.InfluxNamespace)]
    public class InfluxScheduler
    {
        public InfluxScheduler()
        {
            Period = new SchedulerPeriod();
        }

        [DataMember]
        [ConfigurationPersistable]
        public SchedulerPeriod Period { get; set; }
    }

    /// <summary>The period of a scheduler.</summary>
    [DataContract(Namespace = DataContractConstants.InfluxNamespace)]
    public class SchedulerPeriod
    {
        [DataMember]
        [ConfigurationPersistable]
        public TimeSpan TimeSpan { get; set; }
    }
}

namespace FendaVia.Influx.Entities.Equipments
{
    /// <summary>
    /// An equipment of the plant's asset register, identified by its mnemonic.
    /// </summary>
    [DataContract(Namespace = DataContractConstants.InfluxNamespace)]
    public abstract class PlantEquipment : FendaVia.Influx.Entities.InfluxEntityBase
    {
        [DataMember]
        [ConfigurationPersistable]
        public string Mnemonic { get; set; }
    }
}

namespace FendaVia.Influx.Entities
{
    /// <summary>
    /// Access to the services of the application that holds an entity
    /// (<see cref="FendaVia.Em2s.EntityBase.ServiceProvider"/>).
    /// </summary>
    public static class EntityServiceProviderExtensions
    {
        /// <summary>Gets the service of type <typeparamref name="T"/>, or null when none is registered.</summary>
        public static T GetService<T>(this IServiceProvider serviceProvider)
            where T : class
        {
            ArgumentNullException.ThrowIfNull(serviceProvider, "The entity is not held by an application (no ServiceProvider).");
            return serviceProvider.GetService(typeof(T)) as T;
        }
    }
}
