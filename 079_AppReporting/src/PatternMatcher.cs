/*
 * Turns integer flag bits into RegexOptions, runs the stored pattern over an input to build a
 * MatchSet, and Replace reuses that path with a flag-free matcher.
 */
using System.Text.RegularExpressions;

namespace App.Reporting {
    sealed class PatternMatcher {
        public PatternMatcher(string pattern) : this(pattern, 0) { }

        private RegexOptions options = RegexOptions.None;
        private string pattern = "";

        public PatternMatcher(string pattern, int flags) {
            options = RegexOptions.None;
            // Bit 1 wins over bit 2, so flags 3 gives Singleline only, while flags 6 gives
            // Multiline plus IgnoreCase.
            if ((flags & 1) == 1)
                options |= RegexOptions.Singleline;
            else if ((flags & 2) == 2)
                options |= RegexOptions.Multiline;
            if ((flags & 4) == 4)
                options |= RegexOptions.IgnoreCase;

            options |= RegexOptions.CultureInvariant;
            this.pattern = pattern;
        }

        public MatchSet Matches(string input) {
            MatchSet result = new MatchSet(input, Regex.Matches(input, pattern, options));
            return result;
        }

        public static string Replace(string input, string pattern, string replacement) {
            PatternMatcher matcher = new PatternMatcher(pattern, 0);
            MatchSet matches = matcher.Matches(input);
            // The input comes back unchanged when R() is false.
            string result = (matches.R() ? matches.O(replacement) : input);
            return result;
        }
    }
}
