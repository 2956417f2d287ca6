/*
 * Turns an int of bit flags into RegexOptions once, then runs the stored pattern over each input
 * and wraps the input and its matches in a MatchSet; ReplaceMatches chains both steps with flags
 * 0.
 */
namespace App.Catalog {
    internal sealed class RegexMatcher {
        public RegexMatcher(string pattern) : this(pattern, 0) {
        }
        private System.Text.RegularExpressions.RegexOptions options = System.Text.RegularExpressions.RegexOptions.None;
        private string pattern = "";
        public RegexMatcher(string pattern, int flags) {
            options = System.Text.RegularExpressions.RegexOptions.None;
            // Bit 1 takes precedence over bit 2: flags 3 gives Singleline only, while flags 6
            // gives Multiline plus IgnoreCase.
            if ((flags & 1) == 1) {
                options |= System.Text.RegularExpressions.RegexOptions.Singleline;
            } else if ((flags & 2) == 2) {
                options |= System.Text.RegularExpressions.RegexOptions.Multiline;
            }
            if ((flags & 4) == 4) {
                options |= System.Text.RegularExpressions.RegexOptions.IgnoreCase;
            }
            // Added for every flag value, so case-insensitive matching does not depend on the
            // current culture.
            options |= System.Text.RegularExpressions.RegexOptions.CultureInvariant;
            this.pattern = pattern;
        }
        public MatchSet FindMatches(string input) {
            // The pattern is first parsed here, so an invalid pattern throws on the first call
            // rather than in the constructor.
            MatchSet matches = new MatchSet(input, System.Text.RegularExpressions.Regex.Matches(input, pattern, options));
            return matches;
        }
        public static string ReplaceMatches(string input, string pattern, string replacement) {
            RegexMatcher matcher = new RegexMatcher(pattern, 0);
            MatchSet matches = matcher.FindMatches(input);
            string result;
            // When d() is false, the original input string itself is returned and g is never
            // called.
            if (!matches.d()) {
                result = input;
            } else {
                result = matches.g(replacement);
            }
            return result;
        }
    }
}
