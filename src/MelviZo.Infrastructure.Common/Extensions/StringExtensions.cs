/*
 * String extensions for first-letter case and path separators; null, empty or whitespace-only
 * input is returned unchanged.
 */
using System.IO;
using System.Text.RegularExpressions;

namespace MelviZo.Infrastructure.Common.Extensions
{
    public static class StringExtensions
    {
        private static readonly Regex _reDirectorySeparator = new Regex(@"[\\/]");

        public static string ToFirstUpper(this string str)
        {
            if (string.IsNullOrWhiteSpace(str))
                return str;

            // Only the first character changes, using the current culture, and the rest is kept as
            // is.
            return str[0].ToString().ToUpper() + str.Substring(1);
        }

        public static string ToFirstLower(this string str)
        {
            if (string.IsNullOrWhiteSpace(str))
                return str;

            return str[0].ToString().ToLower() + str.Substring(1);
        }

        public static string UnifyPath(this string str)
        {
            if (string.IsNullOrWhiteSpace(str))
                return str;

            // Path.AltDirectorySeparatorChar is '/' on Windows and Unix, so "a\b/c" becomes
            // "a/b/c".
            return _reDirectorySeparator.Replace(str, Path.AltDirectorySeparatorChar.ToString());
        }
    }
}
