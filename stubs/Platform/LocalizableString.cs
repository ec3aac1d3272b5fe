// Stand-in for the host platform (not the real host): a text resolved when it is read, so it follows the UI culture.
using System.Globalization;
using System.Linq.Expressions;
using System.Reflection;

namespace FendaVia.Em2s
{
    /// <summary>
    /// A text resolved on each read: a plain string, a resource getter, or a format in the current culture.
    /// </summary>
    public sealed class LocalizableString
    {
        private readonly Func<string> resolve;

        private LocalizableString(Func<string> resolve)
        {
            this.resolve = resolve;
        }

        public static LocalizableString FromString(string value) => new(() => value);

        /// <summary>From a resource getter, e.g. <c>() => Resources.Label</c>.</summary>
        public static LocalizableString FromResource(Expression<Func<string>> resource)
        {
            ArgumentNullException.ThrowIfNull(resource);
            return new LocalizableString(resource.Compile());
        }

        /// <summary>From the static string property <paramref name="name"/> of a resource class.</summary>
        public static LocalizableString FromResource(Type resourceType, string name)
        {
            ArgumentNullException.ThrowIfNull(resourceType);
            ArgumentException.ThrowIfNullOrEmpty(name);

            var property = resourceType.GetProperty(name, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
                ?? throw new ArgumentException($"{resourceType} has no static property '{name}'.", nameof(name));
            return new LocalizableString(() => (string)property.GetValue(null));
        }

        /// <summary>A format filled with <paramref name="args"/> in the current culture.</summary>
        public static LocalizableString FromFormatCurrentCulture(string format, params object[] args)
        {
            ArgumentNullException.ThrowIfNull(format);
            return new LocalizableString(() => args is { Length: > 0 }
                ? string.Format(CultureInfo.CurrentCulture, format, args)
                : format);
        }

        public override string ToString() => resolve();

        public static explicit operator string(LocalizableString value) => value?.ToString();
    }
}
