/*
 * Turns an integer bitmask into regex options at construction, then runs the stored pattern over
 * each input and wraps the matches with that input in a MatchSet.
 */
using System.Text.RegularExpressions;

namespace TwitterConnector
{
    sealed class PatternMatcher2
    {
        public PatternMatcher2(string pattern)
            : this(pattern, 0)
        {
        }

        private RegexOptions options = RegexOptions.None;
        private string pattern = "";

        public PatternMatcher2(string pattern, int bitmask)
        {
            options = RegexOptions.None;

            // Bit 1 takes precedence over bit 2, so bitmask 3 yields Singleline without Multiline.
            if ((bitmask & 1) == 1)
            {
                options |= RegexOptions.Singleline;
            }
            else if ((bitmask & 2) == 2)
            {
                options |= RegexOptions.Multiline;
            }

            if ((bitmask & 4) == 4)
            {
                options |= RegexOptions.IgnoreCase;
            }

            // Added for every bitmask, including 0.
            options |= RegexOptions.CultureInvariant;

            this.pattern = pattern;
        }

        public MatchSet Matches(string input)
        {
            // The pattern is first parsed here, so an invalid pattern throws ArgumentException on
            // this call.
            MatchSet result = new MatchSet(input, Regex.Matches(input, pattern, options));
            return result;
        }
    }
}
