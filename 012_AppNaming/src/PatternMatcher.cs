/*
 * Finds all matches of a stored regex pattern, using options built from integer flags, and returns
 * them with the input in a MatchSet2.
 */
namespace App.Naming
{
    internal sealed class PatternMatcher
    {
        private System.Text.RegularExpressions.RegexOptions options = System.Text.RegularExpressions.RegexOptions.None;

        private string pattern = "";

        public PatternMatcher(string pattern) : this(pattern, 0)
        {
        }

        public PatternMatcher(string pattern, int flags)
        {
            this.options = System.Text.RegularExpressions.RegexOptions.None;
            // Flag 1 wins over flag 2, so flags value 3 sets only Singleline; flag 4 is checked on
            // its own.
            if ((flags & 1) == 1)
            {
                this.options |= System.Text.RegularExpressions.RegexOptions.Singleline;
            }
            else if ((flags & 2) == 2)
            {
                this.options |= System.Text.RegularExpressions.RegexOptions.Multiline;
            }
            if ((flags & 4) == 4)
            {
                this.options |= System.Text.RegularExpressions.RegexOptions.IgnoreCase;
            }
            // Added for every flags value, so IgnoreCase does not depend on the current culture.
            this.options |= System.Text.RegularExpressions.RegexOptions.CultureInvariant;
            this.pattern = pattern;
        }

        public MatchSet2 FindMatches(string input)
        {
            // The pattern is parsed here on each call, so an invalid pattern throws here rather
            // than in the constructor.
            MatchSet2 result = new MatchSet2(input, System.Text.RegularExpressions.Regex.Matches(input, this.pattern, this.options));
            return result;
        }
    }
}
