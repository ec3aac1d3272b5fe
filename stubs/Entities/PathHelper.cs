// Stand-in for the host platform (not the real host): path helpers of the host (entity names
// turned into folder and file names).
namespace FendaVia.Influx
{
    /// <summary>
    /// Path helpers.
    /// </summary>
    public static class PathHelper
    {
        /// <summary>
        /// Turns a name into a valid file or folder name on every platform: each character that is
        /// invalid in file names (Windows' list included) becomes '_', and trailing dots and spaces
        /// are removed.
        /// </summary>
        public static string GetValidStringForFileName(string name)
        {
            ArgumentException.ThrowIfNullOrWhiteSpace(name);

            var invalid = new HashSet<char>(Path.GetInvalidFileNameChars()) { '<', '>', ':', '"', '/', '\\', '|', '?', '*' };
            var chars = name.Select(c => invalid.Contains(c) || char.IsControl(c) ? '_' : c).ToArray();
            var result = new string(chars).TrimEnd('.', ' ');

            return result.Length == 0 ? "_" : result;
        }
    }
}
