/*
 * Builds regex options from a flag bit mask, runs the pattern over input to get a MatchResult, and
 * offers a static helper that replaces matches or returns the input unchanged.
 */
using System.Text.RegularExpressions;

namespace App.FileIO
{
    sealed class PatternReplacer
    {
        public PatternReplacer(string pattern)
            : this(pattern, 0)
        {
        }

        private RegexOptions options = RegexOptions.None;
        private string pattern = "";

        public PatternReplacer(string pattern, int flags)
        {
            options = RegexOptions.None;
            // Bit 1 wins over bit 2: Multiline is checked only when bit 1 is clear, so flags 3
            // gives Singleline alone.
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
            // Added for every flag value, so flags 4 gives IgnoreCase plus CultureInvariant.
            options |= RegexOptions.CultureInvariant;
            this.pattern = pattern;
        }

        public MatchResult FindMatches(string input)
        {
            var result = new MatchResult(input, Regex.Matches(input, pattern, options));
            return result;
        }

        public static string ReplaceIfMatch(string input, string pattern, string replacement)
        {
            var replacer = new PatternReplacer(pattern);
            var result = replacer.FindMatches(input);
            // With no match, Replace is never called and the same input string is returned.
            return result.HasMatch() ? result.Replace(replacement) : input;
        }
    }
}
