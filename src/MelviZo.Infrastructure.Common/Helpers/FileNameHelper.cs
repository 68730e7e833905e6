/*
 * Makes a string usable as a file name by replacing listed punctuation with underscores.
 */
using System.Text.RegularExpressions;

namespace MelviZo.Infrastructure.Common.Helpers
{
    public static class FileNameHelper
    {
        private static Regex _reInvalidPathSymbols = new Regex(@"[-~`!@#$%^&*\(\)+|\\\/\[\]\{\}:\""<>?.]");
        private static string _invalidSymbolReplacer = "_";

        public static string GetValidFileName(this string input)
        {
            // Each match becomes one underscore, keeping the length: "a.b-c" gives "a_b_c".
            return _reInvalidPathSymbols.Replace(input, _invalidSymbolReplacer);
        }
    }
}
