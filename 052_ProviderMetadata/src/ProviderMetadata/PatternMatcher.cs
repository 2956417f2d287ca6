/*
 * Turns a pattern and bit flags into Regex options, then runs that regex over an input and wraps
 * the matches with the input in MatchResults.
 */
namespace ProviderMetadata {
    using System;
    using System.Text.RegularExpressions;
    
    internal sealed class PatternMatcher
    {
        public PatternMatcher(string pattern) : this(pattern, 0) { }

        RegexOptions options = RegexOptions.None;
        String pattern = "";

        public PatternMatcher(String pattern, int flags)
        {
            options = RegexOptions.None;
            // Bit 0x01 picks Singleline and wins over 0x02, so flags 0x03 give Singleline without
            // Multiline.
            if ((flags & 0x01) == 0x01)
                options |= RegexOptions.Singleline;
            else if ((flags & 0x02) == 0x02)
                options |= RegexOptions.Multiline;
            // Bit 0x04 adds IgnoreCase with either mode.
            if ((flags & 0x04) == 0x04)
                options |= RegexOptions.IgnoreCase;
            options |= RegexOptions.CultureInvariant;
            this.pattern = pattern;
        }

        public MatchResults FindMatches(String input)
        {
            MatchResults results = new MatchResults(input, Regex.Matches(input, pattern, options));
            return results;
        }
    };
}
