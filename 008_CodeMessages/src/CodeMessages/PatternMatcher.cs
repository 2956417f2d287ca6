/*
 * Holds a regex pattern with options built from an integer bit set and runs it on demand. Each
 * Match call searches its input afresh and hands the input and all matches to MatchSet2.
 */
namespace CodeMessages
{
    sealed class PatternMatcher
    {
        public PatternMatcher(string pattern) : this(pattern, 0)
        {
        }

        private System.Text.RegularExpressions.RegexOptions options = System.Text.RegularExpressions.RegexOptions.None;

        private string expression = "";

        public PatternMatcher(string pattern, int flags)
        {
            options = System.Text.RegularExpressions.RegexOptions.None;
            // Bit 1 takes precedence: bit 2 adds Multiline only when bit 1 is clear, so flags 3
            // gives Singleline alone and 6 gives Multiline plus IgnoreCase.
            bool flagClear = !((flags & 1) == 1);
            if (!flagClear)
            {
                options |= System.Text.RegularExpressions.RegexOptions.Singleline;
            }
            else
            {
                flagClear = !((flags & 2) == 2);
                if (!flagClear)
                {
                    options |= System.Text.RegularExpressions.RegexOptions.Multiline;
                }
            }
            flagClear = !((flags & 4) == 4);
            if (!flagClear)
            {
                options |= System.Text.RegularExpressions.RegexOptions.IgnoreCase;
            }
            // CultureInvariant is set for every flags value, including 0.
            options |= System.Text.RegularExpressions.RegexOptions.CultureInvariant;
            expression = pattern;
        }

        public MatchSet2 Match(string input)
        {
            // The pattern is first parsed here, so an invalid pattern throws on the first Match
            // call rather than in the constructor.
            MatchSet2 result = new MatchSet2(input, System.Text.RegularExpressions.Regex.Matches(input, expression, options));
            return result;
        }
    }
}
