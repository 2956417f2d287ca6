/*
 * Maps a bit-flag integer to regex options for a stored pattern, then runs that pattern over input
 * strings and wraps the matches together with the input in a MatchSet; a static helper reuses this
 * with flags 0 to build replaced text.
 */
using System.Text.RegularExpressions;

namespace QueryEngine
{
    internal sealed class PatternMatcher
    {
        private RegexOptions options = RegexOptions.None;
        private string pattern = "";

        public PatternMatcher(string pattern) : this(pattern, 0)
        {
        }

        public PatternMatcher(string pattern, int flags)
        {
            options = RegexOptions.None;
            // Bit 2 is only checked when bit 1 is clear: flags 3 gives Singleline alone, while
            // flags 7 gives Singleline, IgnoreCase and CultureInvariant.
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
            this.pattern = pattern;
        }

        public MatchSet FindMatches(string input)
        {
            MatchSet result = new MatchSet(input, Regex.Matches(input, pattern, options));
            return result;
        }

        public static string ReplaceMatches(string input, string pattern, string replacement)
        {
            PatternMatcher matcher = new PatternMatcher(pattern);
            MatchSet matches = matcher.FindMatches(input);
            string result;
            // When Yg is false the input is returned unchanged; otherwise the text comes from B.
            if (!matches.Yg())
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
