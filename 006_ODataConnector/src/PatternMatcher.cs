/*
 * Turns integer flag bits into RegexOptions and runs the stored pattern over input, wrapping the
 * matches in a MatchSet.
 */
using System.Text.RegularExpressions;
namespace ODataConnector
{
    sealed class PatternMatcher
    {
        public PatternMatcher(string pattern):this(pattern, 0)
        {
        }
        RegexOptions options = RegexOptions.None;
        string pattern = "";
        public PatternMatcher(string pattern, int flags)
        {
            options = RegexOptions.None;
            // Bit 1 (Singleline) wins: bit 2 (Multiline) is checked only when bit 1 is clear, so
            // flags 3 gives Singleline alone.
            bool notSet = !((flags & 1) == 1);
            if (!notSet)
            {
                options |= RegexOptions.Singleline;
            }
            else
            {
                notSet = !((flags & 2) == 2);
                if (!notSet)
                {
                    options |= RegexOptions.Multiline;
                }
            }
            // Bit 4 adds IgnoreCase independently; flags 6 gives Multiline plus IgnoreCase.
            notSet = !((flags & 4) == 4);
            if (!notSet)
            {
                options |= RegexOptions.IgnoreCase;
            }
            // Added whatever the flags are.
            options |= RegexOptions.CultureInvariant;
            this.pattern = pattern;
        }
        public MatchSet FindMatches(string input)
        {
            // The pattern is parsed here, not in the constructor, so an invalid pattern throws on
            // this call.
            MatchSet result = new MatchSet(input, Regex.Matches(input, pattern, options));
            return result;
        }
    }
}
