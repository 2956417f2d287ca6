/*
 * Runs a stored regex pattern, with options taken from an integer bit mask, over input strings,
 * and wraps the matches and the input in a MatchSet.
 */
using System.Text.RegularExpressions;

namespace App.Naming
{
    internal sealed class RegexReplacer
    {
        public RegexReplacer(string pattern) : this(pattern, 0)
        {
        }
        private RegexOptions options = RegexOptions.None;
        private string pattern = "";
        /// <summary>
        /// Bit 1 selects Singleline, and bit 2 selects Multiline only when bit 1 is clear, so flags
        /// 3 gives Singleline alone. Bit 4 adds IgnoreCase, and CultureInvariant is always added.
        /// </summary>
        public RegexReplacer(string pattern, int flags)
        {
            options = RegexOptions.None;
            bool isSet = ((flags & 1) == 1);
            if (isSet)
            {
                options |= RegexOptions.Singleline;
            }
            else
            {
                isSet = ((flags & 0x2) == 2);
                if (isSet)
                {
                    options |= RegexOptions.Multiline;
                }
            }
            isSet = ((flags & 4) == 4);
            if (isSet)
            {
                options |= RegexOptions.IgnoreCase;
            }
            options |= RegexOptions.CultureInvariant;
            this.pattern = pattern;
        }
        public MatchSet FindMatches(string input)
        {
            // The static Regex.Matches is called each time with the stored pattern and options.
            MatchSet matches = new MatchSet(input, Regex.Matches(input, pattern, options));
            return matches;
        }
        public static string ReplaceIfMatch(string input, string pattern, string replacement)
        {
            RegexReplacer replacer = new RegexReplacer(pattern, 0);
            MatchSet matches = replacer.FindMatches(input);
            string result;
            // When y() returns false the input is returned as is; otherwise K receives the
            // replacement.
            bool noMatch = !(matches.y());
            if (noMatch)
            {
                result = input;
            }
            else
            {
                result = matches.K(replacement);
            }
            return result;
        }
    }
}
