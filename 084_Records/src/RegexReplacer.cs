/*
 * Turns an integer of bit flags into regex options for a stored pattern; the static helper matches
 * input with a fresh instance, returning the input unchanged when result.M() is false and
 * result.f(replacement) otherwise.
 */
using System.Text.RegularExpressions;

namespace Records
{
    internal sealed class RegexReplacer
    {
        /// <summary>
        /// Flags 0 means only CultureInvariant ends up set.
        /// </summary>
        public RegexReplacer(string pattern) : this(pattern, 0)
        {
        }

        RegexOptions options = RegexOptions.None;
        private string regexPattern = "";

        public RegexReplacer(string pattern, int flags)
        {
            options = RegexOptions.None;
            // Bit 1 takes precedence over bit 2: flags 3 gives Singleline without Multiline.
            if ((flags & 1) == 1) options |= RegexOptions.Singleline;
            else if ((flags & 2) == 2) options |= RegexOptions.Multiline;
            // Bit 4 is independent, so flags 6 gives Multiline plus IgnoreCase.
            if ((flags & 4) == 4) options |= RegexOptions.IgnoreCase;
            options |= RegexOptions.CultureInvariant;
            regexPattern = pattern;
        }

        public MatchResult Matches(string input)
        {
            MatchResult result = new MatchResult(input, Regex.Matches(input, this.regexPattern, this.options));
            return result;
        }

        public static string ReplaceMatches(string input, string pattern, string replacement)
        {
            RegexReplacer replacer = new RegexReplacer(pattern);
            MatchResult result = replacer.Matches(input);
            string str;
            if (!result.M())
            {
                str = input;
            }
            else
            {
                str = result.f(replacement);
            }
            return str;
        }
    }
}
