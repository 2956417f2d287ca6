/*
 * Stores a pattern with regex options built from bit flags, then runs it over a target string and
 * passes the target and all its matches to bMg.
 */
using System.Text.RegularExpressions;

namespace dcp220h
{
    internal sealed class RegexPattern
    {

        public RegexPattern(string pattern) : this(pattern, 0)
        {
        }

        private RegexOptions options = RegexOptions.None;
        private string patternText = "";
        public RegexPattern(string pattern, int cultureOrSuffix)
        {
            options = RegexOptions.None;
            // Bit 1 wins over bit 2, so flags 3 give Singleline only, while 6 gives Multiline plus
            // IgnoreCase.
            if ((cultureOrSuffix & 1) == 1)
            {
                options |= RegexOptions.Singleline;
            }
            else if ((cultureOrSuffix & 2) == 2)
            {
                options |= RegexOptions.Multiline;
            }

            if ((cultureOrSuffix & 4) == 4)
            {
                options |= RegexOptions.IgnoreCase;
            }

            // Added for every flag value.
            options |= RegexOptions.CultureInvariant;

            patternText = pattern;
        }

        public bMg Execute(string target)
        {
            // Matches are collected from the start of the target.
            var result = new bMg(target, Regex.Matches(target, patternText, options));
            return result;

        }

    }
}
