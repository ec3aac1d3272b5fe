// Stand-in for the host platform (not the real host): the FendaVia.Em2s argument checks, tracing,
// formatting and collection helpers that the module calls.
using System.Collections;
using System.Diagnostics;
using System.Globalization;
using System.Text;

namespace FendaVia.Em2s
{
    /// <summary>Argument checks; each throws when its condition does not hold.</summary>
    public static class ValidationHelper
    {
        public static void IsNotNull(this object value, string name = null)
        {
            if (value is null)
            {
                throw new ArgumentNullException(name ?? "value");
            }
        }

        public static void IsNotNullOrWhiteSpace(this string value, string name = null)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                throw new ArgumentException("Value must not be null, empty or white space.", name ?? "value");
            }
        }

        public static void IsNotEmpty(this string value, string name = null)
        {
            if (string.IsNullOrEmpty(value))
            {
                throw new ArgumentException("Value must not be empty.", name ?? "value");
            }
        }

        public static void AllItemsAreNotNull(this IEnumerable items, string name = null)
        {
            IsNotNull(items, name);
            if (items.Cast<object>().Any(i => i is null))
            {
                throw new ArgumentException("Every item must be set.", name ?? "items");
            }
        }

        public static void IsUtcDateTime(this DateTime value, string name = null)
        {
            if (value.Kind != DateTimeKind.Utc)
            {
                throw new ArgumentException($"{value:O} is not a UTC date.", name ?? "value");
            }
        }

        public static void HasNoMillisecond(this DateTime value, string name = null)
        {
            if (value.Ticks % TimeSpan.TicksPerSecond != 0)
            {
                throw new ArgumentException($"{value:O} has a fraction of a second.", name ?? "value");
            }
        }

        public static void IsGreaterThan<T>(T value, T limit, string name = null) where T : IComparable<T>
        {
            if (value.CompareTo(limit) <= 0)
            {
                throw new ArgumentOutOfRangeException(name ?? "value", value, $"Must be greater than {limit}.");
            }
        }

        public static void IsGreaterOrEqualThan<T>(T value, T limit, string name = null) where T : IComparable<T>
        {
            if (value.CompareTo(limit) < 0)
            {
                throw new ArgumentOutOfRangeException(name ?? "value", value, $"Must be greater than or equal to {limit}.");
            }
        }
    }

    /// <summary>String formatting helpers.</summary>
    public static class StringHelper
    {
        public static string FormatCurrentCulture(string format, params object[] args) =>
            string.Format(CultureInfo.CurrentCulture, format, args);
    }

    /// <summary>Tracing helpers: a trace source per name, and one-call warning, error and exception traces.</summary>
    public static class TraceSourceExtensions
    {
        public static TraceSource Create(this string name) => new TraceSource(name, SourceLevels.Warning);

        public static void TraceWarning(this TraceSource source, string message) =>
            source.TraceEvent(TraceEventType.Warning, 0, message);

        public static void TraceError(this TraceSource source, string message) =>
            source.TraceEvent(TraceEventType.Error, 0, message);

        public static void TraceException(this TraceSource source, Exception exception, string message) =>
            source.TraceEvent(TraceEventType.Error, 0, $"{message}: {exception}");
    }

    /// <summary>Collection and text helpers.</summary>
    public static class CollectionAndTextExtensions
    {
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                collection.Add(item);
            }
        }

        public static StringBuilder AppendLine(this StringBuilder builder, string format, params object[] args) =>
            builder.AppendFormat(CultureInfo.InvariantCulture, format, args).AppendLine();
    }
}
