/*
 * Wraps .NET regex matching by turning an integer flag set into RegexOptions when constructed,
 * then running Regex.Matches and passing the input and matches to MatchResult2; ReplaceIfMatch
 * chains both with no flags.
 */
namespace OfxStatements {
    internal sealed class PatternMatcher2 {
        public PatternMatcher2(string pattern) : this(pattern, 0) {
        }
        System.Text.RegularExpressions.RegexOptions regexOptions = System.Text.RegularExpressions.RegexOptions.None;
        string regexPattern = "";
        public PatternMatcher2(string pattern, int options) {
            regexOptions = System.Text.RegularExpressions.RegexOptions.None;
            // Bit 1 wins over bit 2, so options 3 gives Singleline without Multiline; options 5
            // gives Singleline and IgnoreCase.
            if ((options & 1) == 1) {
                regexOptions |= System.Text.RegularExpressions.RegexOptions.Singleline;
            }
            else if ((options & 2) == 2) {
                regexOptions |= System.Text.RegularExpressions.RegexOptions.Multiline;
            }
            if ((options & 4) == 4) {
                regexOptions |= System.Text.RegularExpressions.RegexOptions.IgnoreCase;
            }
            regexOptions |= System.Text.RegularExpressions.RegexOptions.CultureInvariant;
            // The pattern is only stored here, so an invalid pattern throws when Match runs, not
            // at construction.
            regexPattern = pattern;
        }
        public MatchResult2 Match(string input) {
            MatchResult2 result = new MatchResult2(input, System.Text.RegularExpressions.Regex.Matches(input, regexPattern, regexOptions));
            return result;
        }
        public static string ReplaceIfMatch(string input, string pattern, string replacement) {
            PatternMatcher2 matcher = new PatternMatcher2(pattern, 0);
            MatchResult2 result = matcher.Match(input);
            string output;
            // When W() is false the input string comes back unchanged.
            if (!result.W()) {
                output = input;
            }
            else {
                output = result.Y(replacement);
            }
            return output;
        }
    }
}
