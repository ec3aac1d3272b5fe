// Stand-in for the host platform (not the real host): general extension methods of the host
// (sequences, strings, enums, XML attributes) and the reflection helpers over entity types.
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml.Linq;

namespace FendaVia.Em2s
{
    /// <summary>
    /// General extension methods of the host.
    /// </summary>
    public static class Em2sExtensions
    {
        /// <summary>Returns the items that are not null.</summary>
        public static IEnumerable<T> SelectNonNull<T>(this IEnumerable<T> source)
        {
            ArgumentNullException.ThrowIfNull(source);
            return source.Where(item => item != null);
        }

        /// <summary>Projects each item and returns the results that are not null; null items are skipped.</summary>
        public static IEnumerable<TResult> SelectNonNull<T, TResult>(this IEnumerable<T> source, Func<T, TResult> selector)
        {
            ArgumentNullException.ThrowIfNull(source);
            ArgumentNullException.ThrowIfNull(selector);
            return source.Where(item => item != null).Select(selector).Where(result => result != null);
        }

        /// <summary>Runs <paramref name="action"/> on each item.</summary>
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            ArgumentNullException.ThrowIfNull(source);
            ArgumentNullException.ThrowIfNull(action);
            foreach (var item in source)
            {
                action(item);
            }
        }

        /// <summary>Formats a composite format string with the current UI culture.</summary>
        public static string FormatCurrentUICulture(this string format, params object[] args)
        {
            ArgumentNullException.ThrowIfNull(format);
            return string.Format(CultureInfo.CurrentUICulture, format, args);
        }

        /// <summary>Adds (or replaces) an attribute; enums are written by name, other values with the invariant culture.</summary>
        public static XElement AddAttribute(this XElement element, string name, object value)
        {
            ArgumentNullException.ThrowIfNull(element);
            ArgumentException.ThrowIfNullOrEmpty(name);

            var text = value switch
            {
                null => string.Empty,
                Enum enumValue => enumValue.ToString("G"),
                IFormattable formattable => formattable.ToString(null, CultureInfo.InvariantCulture),
                _ => value.ToString(),
            };
            element.SetAttributeValue(name, text);
            return element;
        }

        /// <summary>Parses an enum member name (case insensitive) or its number.</summary>
        public static T GetEnumValue<T>(this string value)
            where T : struct, Enum
        {
            ArgumentNullException.ThrowIfNull(value);
            if (Enum.TryParse<T>(value.Trim(), true, out var result))
            {
                return result;
            }

            throw new ArgumentException($"'{value}' is not a value of {typeof(T).Name}.", nameof(value));
        }

        /// <summary>Tells whether the property is part of the data contract.</summary>
        public static bool IsDataMember(this PropertyInfo property)
        {
            ArgumentNullException.ThrowIfNull(property);
            return property.IsDefined(typeof(DataMemberAttribute), true);
        }
    }

    /// <summary>
    /// Reflection helpers over entity types.
    /// </summary>
    public static class ReflectionTools
    {
        /// <summary>
        /// Gets the instance properties of a type, public and not public, including the private
        /// ones declared by its base types.
        /// </summary>
        public static IEnumerable<PropertyInfo> GetProperties(Type type)
        {
            ArgumentNullException.ThrowIfNull(type);
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

            var seen = new HashSet<string>();
            for (var current = type; current != null && current != typeof(object); current = current.BaseType)
            {
                foreach (var property in current.GetProperties(flags))
                {
                    // An override or a hiding property of a derived type wins over the base one.
                    if (property.GetIndexParameters().Length == 0 && seen.Add(property.Name))
                    {
                        yield return property;
                    }
                }
            }
        }

        /// <summary>Tells whether the type is an entity reference.</summary>
        public static bool IsReference(Type type) => type != null && typeof(IEntityReference).IsAssignableFrom(type);

        /// <summary>Tells whether the type is an entity collection.</summary>
        public static bool IsEntityCollection(Type type) => type != null && typeof(IEntityCollection).IsAssignableFrom(type);

        /// <summary>Tells whether the type is a plain collection (not a string, not an entity collection).</summary>
        public static bool IsCollection(Type type) =>
            type != null && type != typeof(string) && typeof(ICollection).IsAssignableFrom(type) && !IsEntityCollection(type);
    }
}
