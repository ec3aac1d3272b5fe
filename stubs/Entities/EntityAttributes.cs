// Stand-in for the host platform (not the real host): the attributes that describe entity
// properties (display names, persistence, value rules) and the data-contract constants.
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Reflection;

namespace FendaVia.Em2s
{
    /// <summary>
    /// Data-contract namespaces of the host's entities.
    /// </summary>
    public static class DataContractConstants
    {
        /// <summary>Root namespace of the Influx data contracts.</summary>
        public const string InfluxNamespace = "http://schemas.fendavia.example/influx";

        /// <summary>Namespace of the Hydra module's data contracts.</summary>
        public const string InfluxHydraNamespace = InfluxNamespace + "/hydra";
    }

    /// <summary>
    /// Reads a string resource: the static property <paramref name="resourceName"/> of
    /// <paramref name="resourceType"/> (a generated resources class).
    /// </summary>
    internal static class ResourceLookup
    {
        public static string GetString(Type resourceType, string resourceName)
        {
            ArgumentNullException.ThrowIfNull(resourceType);
            ArgumentException.ThrowIfNullOrEmpty(resourceName);

            var property = resourceType.GetProperty(resourceName, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static)
                           ?? throw new InvalidOperationException($"The resource '{resourceName}' does not exist in '{resourceType.FullName}'.");
            return property.GetValue(null) as string;
        }
    }

    /// <summary>
    /// Localized display name of a type or a property, read from a resources class.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Enum | AttributeTargets.Field | AttributeTargets.Interface, AllowMultiple = false)]
    public class LocalizableDisplayNameAttribute : Attribute
    {
        public LocalizableDisplayNameAttribute(Type resourceType, string resourceName)
        {
            ResourceType = resourceType;
            ResourceName = resourceName;
        }

        public Type ResourceType { get; }

        public string ResourceName { get; }

        /// <summary>Gets the display name in the current UI culture.</summary>
        public string LocalizableDisplayName => ResourceLookup.GetString(ResourceType, ResourceName);
    }

    /// <summary>
    /// Localized display name of an enum member, read from a resources class.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class LocalizableEnumMemberDisplayNameAttribute : Attribute
    {
        public LocalizableEnumMemberDisplayNameAttribute(Type resourceType, string resourceName)
        {
            ResourceType = resourceType;
            ResourceName = resourceName;
        }

        public Type ResourceType { get; }

        public string ResourceName { get; }

        /// <summary>Gets the display name in the current UI culture.</summary>
        public string LocalizableDisplayName => ResourceLookup.GetString(ResourceType, ResourceName);
    }

    /// <summary>
    /// Standard quantities the host knows (units and display come from the host's quantity list).
    /// </summary>
    public enum StandardQuantities
    {
        Flow,
        WaterLevel,
        OpenChannelFlowForCinematicVelocity,
        RainIntensity,
    }

    /// <summary>
    /// Marks a time-series property with the standard quantity of its values.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class StandardInfluxQuantityAttribute : Attribute
    {
        public StandardInfluxQuantityAttribute(StandardQuantities quantity)
        {
            Quantity = quantity;
        }

        public StandardQuantities Quantity { get; }
    }
}

namespace FendaVia.Em2s.Configuration
{
    /// <summary>
    /// Marks a property whose value is saved with the configuration.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class ConfigurationPersistableAttribute : Attribute
    {
    }

    /// <summary>
    /// Requires a number or a duration to be positive: greater than zero when
    /// <see cref="StrictlyPositive"/> is set, zero allowed otherwise. A null value passes.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public class PositiveValueAttribute : ValidationAttribute
    {
        public PositiveValueAttribute(bool strictlyPositive)
        {
            StrictlyPositive = strictlyPositive;
        }

        public bool StrictlyPositive { get; }

        public override bool IsValid(object value)
        {
            double number;
            switch (value)
            {
                case null:
                    return true;
                case TimeSpan timeSpan:
                    number = timeSpan.Ticks;
                    break;
                case IConvertible convertible when value is not string and not bool and not DateTime:
                    number = convertible.ToDouble(CultureInfo.InvariantCulture);
                    break;
                default:
                    return false;
            }

            return StrictlyPositive ? number > 0 : number >= 0;
        }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            if (IsValid(value))
            {
                return ValidationResult.Success;
            }

            var name = validationContext?.DisplayName ?? validationContext?.MemberName;
            var message = StrictlyPositive
                ? $"'{name}' must be greater than zero."
                : $"'{name}' must be greater than or equal to zero.";
            return new ValidationResult(message, validationContext?.MemberName is null ? null : new[] { validationContext.MemberName });
        }
    }
}
