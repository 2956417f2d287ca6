/*
 * Translates integer flag bits into RegexOptions for a stored pattern, then runs that pattern over
 * input strings and pairs the input with all its matches in a MatchResult.
 */
using System;
using System.Text.RegularExpressions;

namespace CalendarEvents
{
    internal sealed class PatternMatcher
    {
        private RegexOptions options = RegexOptions.None;
        private string pattern = "";

        public PatternMatcher(string pattern) : this(pattern, 0) { }

        public PatternMatcher(String pattern, int flags)
        {
            options = RegexOptions.None;
            // Bit 1 wins over bit 2, so flags 3 give Singleline without Multiline.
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
            // Culture-invariant matching is added for every flag value, including zero.
            options |= RegexOptions.CultureInvariant;
            this.pattern = pattern;
        }

        public MatchResult Matches(string input)
        {
            // The static Regex.Matches call is given the stored pattern and options on each call.
            MatchResult result = new MatchResult(input, Regex.Matches(input, this.pattern, this.options));
            return result;
        }
    }
}
