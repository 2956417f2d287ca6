/*
 * Wraps a regex pattern and option flags, running Regex.Matches on input and returning the matches
 * as a MatchResult.
 */
using System.Text.RegularExpressions;

namespace App.Identity
{
    internal sealed class PatternMatcher
    {
        public PatternMatcher(string pattern) : this(pattern, 0) { }
        private RegexOptions options = RegexOptions.None;
        private string pattern = "";
        public PatternMatcher(string pattern, int flags) {
            options = RegexOptions.None;
            // Bits 1 and 2 exclude each other: flags 3 sets only Singleline, since the else skips
            // the Multiline check.
            if ((flags & 1) == 1) { options |= RegexOptions.Singleline; }
            else if ((flags & 2) == 2) { options |= RegexOptions.Multiline; }
            if ((flags & 4) == 4) { options |= RegexOptions.IgnoreCase; }
            // Added for every flags value, including 0.
            options |= RegexOptions.CultureInvariant;
            this.pattern = pattern;
        }
        public MatchResult Matches(string input) {
            // Each call passes the stored pattern string to the static Regex.Matches.
            MatchResult result = new MatchResult(input, Regex.Matches(input, pattern, options));
            return result;
        }
        public static string Replace(string input, string pattern, string replacement) {
            // Flags 0 means only CultureInvariant applies.
            PatternMatcher matcher = new PatternMatcher(pattern, 0);
            MatchResult result = matcher.Matches(input);
            return result.Y() ? result.Y(replacement) : input;
        }
    }
}
