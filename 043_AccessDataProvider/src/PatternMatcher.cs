/*
 * Wraps a regex pattern with options built from integer flag bits, and runs it over input text to
 * return the matches as a MatchSet.
 */
namespace AccessDataProvider {
    internal sealed class PatternMatcher {
        public PatternMatcher(string pattern) : this(pattern, 0) {
        }
        private System.Text.RegularExpressions.RegexOptions options = System.Text.RegularExpressions.RegexOptions.None;
        private string pattern = "";
        /// <summary>
        /// Bit 1 selects Singleline, bit 2 selects Multiline only when bit 1 is clear, and bit 4
        /// adds IgnoreCase, so flags 7 give Singleline, IgnoreCase and CultureInvariant.
        /// </summary>
        public PatternMatcher(string pattern, int flags) {
            this.options = System.Text.RegularExpressions.RegexOptions.None;
            bool d = !((flags & 1) == 1);
            if(!d) {
                this.options |= System.Text.RegularExpressions.RegexOptions.Singleline;
            } else {
                d = !((flags & 2) == 2);
                if(!d) {
                    this.options |= System.Text.RegularExpressions.RegexOptions.Multiline;
                }
            }
            d = !((flags & 4) == 4);
            if(!d) {
                this.options |= System.Text.RegularExpressions.RegexOptions.IgnoreCase;
            }
            this.options |= System.Text.RegularExpressions.RegexOptions.CultureInvariant;
            this.pattern = pattern;
        }
        public MatchSet Matches(string input) {
            // The pattern is parsed again on every call, so an invalid pattern or null input
            // throws here rather than in the constructor.
            MatchSet result = new MatchSet(input, System.Text.RegularExpressions.Regex.Matches(input, this.pattern, this.options));
            return result;
        }
    }
}
