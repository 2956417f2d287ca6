/*
 * Wraps .NET regex matching behind integer flags: the constructor turns bits into RegexOptions and
 * stores the pattern, Match runs the static Regex.Matches per call and wraps the result with its
 * input, and Replace matches once with flags 0.
 */
namespace lanteren {
    internal sealed class RegexPattern {
        public RegexPattern(string pattern) : this(pattern, 0) {
        }
        private System.Text.RegularExpressions.RegexOptions options = System.Text.RegularExpressions.RegexOptions.None;
        private string patternText = "";
        public RegexPattern(string pattern, int flags) {
            options = System.Text.RegularExpressions.RegexOptions.None;
            // Bit 1 selects Singleline; bit 2 is tested only when bit 1 is clear, so flags 3 gives
            // Singleline without Multiline.
            bool notSet = !((flags & 1) == 1);
            if (!notSet) {
                options |= System.Text.RegularExpressions.RegexOptions.Singleline;
            }
            else {
                notSet = !((flags & 2) == 2);
                if (!notSet) {
                    options |= System.Text.RegularExpressions.RegexOptions.Multiline;
                }
            }
            // Bit 4 adds IgnoreCase on its own; flags 6 gives Multiline plus IgnoreCase.
            notSet = !((flags & 4) == 4);
            if (!notSet) {
                options |= System.Text.RegularExpressions.RegexOptions.IgnoreCase;
            }
            // Added for every flag value, including 0.
            options |= System.Text.RegularExpressions.RegexOptions.CultureInvariant;
            patternText = pattern;
        }
        public RegexMatchResult Match(string input) {
            RegexMatchResult result = new RegexMatchResult(input, System.Text.RegularExpressions.Regex.Matches(input, patternText, options));
            return result;
        }
        public static string Replace(string input, string pattern, string replacement) {
            RegexPattern regex = new RegexPattern(pattern, 0);
            RegexMatchResult matches = regex.Match(input);
            string output;
            bool hasMatches = matches.HasMatches();
            // With no matches the input is returned as is.
            if (!hasMatches) {
                output = input;
            }
            else {
                output = matches.Replace(replacement);
            }
            return output;
        }
    }
}
