/*
 * Turns a pattern and integer bit flags into .NET regex options, then runs that regex over input
 * and wraps the input and its matches in a MatchResult.
 */
using System;
using System.Text.RegularExpressions;

namespace MailChimp.Schemas
{
    sealed class RegexMatcher
    {
        public RegexMatcher(string pattern) : this(pattern, 0)
        {
        }

        private RegexOptions options = RegexOptions.None;
        private string regexPattern = "";

        public RegexMatcher(string pattern, Int32 flags)
        {
            options = RegexOptions.None;
            // Bit 1 wins over bit 2, so flags 3 gives Singleline without Multiline. Bit 4 adds
            // IgnoreCase regardless.
            if ((flags & 1) == 1)
                options |= RegexOptions.Singleline;
            else if ((flags & 2) == 2)
                options |= RegexOptions.Multiline;
            if ((flags & 4) == 4)
                options |= RegexOptions.IgnoreCase;
            // CultureInvariant is added for every flags value, including 0.
            options |= RegexOptions.CultureInvariant;
            regexPattern = pattern;
        }

        public MatchResult Find(string input)
        {
            MatchResult result = new MatchResult(input, Regex.Matches(input, regexPattern, options));
            return result;
        }
    }
}
