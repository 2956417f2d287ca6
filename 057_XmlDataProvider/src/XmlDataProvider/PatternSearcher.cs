/*
 * Converts bit flags into regex options and runs the stored pattern over inputs, wrapping the
 * matches in a MatchResult.
 */
namespace XmlDataProvider {
    internal sealed class PatternSearcher {
        public PatternSearcher(string pattern) : this(pattern, 0) {
        }
        private System.Text.RegularExpressions.RegexOptions options = System.Text.RegularExpressions.RegexOptions.None;
        private string pattern = "";
        public PatternSearcher(string pattern, int flags) {
            this.options = System.Text.RegularExpressions.RegexOptions.None;
            // Bit 1 selects Singleline and, when set, bit 2 is ignored; flags 3 yields Singleline
            // only, flags 6 yields Multiline plus IgnoreCase.
            bool notSet = !((flags & 1) == 1);
            if (!notSet) {
                this.options |= System.Text.RegularExpressions.RegexOptions.Singleline;
            } else {
                notSet = !((flags & 2) == 2);
                if (!notSet) {
                    this.options |= System.Text.RegularExpressions.RegexOptions.Multiline;
                }
            }
            notSet = !((flags & 4) == 4);
            if (!notSet) {
                this.options |= System.Text.RegularExpressions.RegexOptions.IgnoreCase;
            }
            // Added for every flags value, so IgnoreCase matching does not depend on the current
            // culture.
            this.options |= System.Text.RegularExpressions.RegexOptions.CultureInvariant;
            this.pattern = pattern;
        }
        public MatchResult FindMatches(string input) {
            // No Regex instance is kept; the pattern goes to the static Matches on each call.
            MatchResult result = new MatchResult(input, System.Text.RegularExpressions.Regex.Matches(input, pattern, this.options));
            return result;
        }
    }
}
