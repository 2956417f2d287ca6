/*
 * Wraps a regular-expression pattern with options built from an integer flag set, runs it over
 * input text, and wraps the matches in a MatchSet. The static Replace builds a replacer with flags
 * 0, matches once, then returns either the unchanged input or the result of B(replacement),
 * depending on n().
 */
using System.Text.RegularExpressions;

namespace Components
{
    internal sealed class RegexReplacer
    {
        public RegexReplacer(string pattern) : this(pattern, 0)
        {
        }

        RegexOptions options = RegexOptions.None;
        string regexPattern = "";

        public RegexReplacer(string pattern, int flags)
        {
            options = RegexOptions.None;

            // Bit 1 wins over bit 2, so flags 3 gives Singleline and never Multiline; flags 7
            // yields Singleline, IgnoreCase and CultureInvariant.
            if ((flags & 1) == 1)
            {
                options |= RegexOptions.Singleline;
            }
            else if ((flags & 2) == 2)
            {
                options |= RegexOptions.Multiline;
            }

            if ((flags & 4) == 4)
            {
                options |= RegexOptions.IgnoreCase;
            }

            options |= RegexOptions.CultureInvariant;

            regexPattern = pattern;
        }

        public MatchSet Match(string input)
        {
            MatchSet matches = new MatchSet(input, Regex.Matches(input, regexPattern, options));
            return matches;
        }
        public static string Replace(string input, string pattern, string replacement)
        {
            // With flags 0, matching is case-sensitive and culture-invariant.
            RegexReplacer replacer = new RegexReplacer(pattern, 0);
            MatchSet matches = replacer.Match(input);
            string result;

            if (!matches.n())
            {
                result = input;
            }
            else
            {
                result = matches.B(replacement);
            }

            return result;
        }
    }
}
