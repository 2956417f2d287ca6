/*
 * Wraps a regex pattern with options built from an integer flag mask, and runs it against input
 * strings to produce a MatchResultSet.
 */
namespace AmazonS3Metadata {
    internal sealed class PatternMatcher {
        /// <summary>
        /// Flags 0 leaves CultureInvariant as the only option.
        /// </summary>
        public PatternMatcher(string pattern) : this(pattern, 0) {
        }
        private System.Text.RegularExpressions.RegexOptions options = System.Text.RegularExpressions.RegexOptions.None;
        private string pattern = "";
        public PatternMatcher(string pattern, int flags) {
            options = System.Text.RegularExpressions.RegexOptions.None;
            // Bit 1 selects Singleline and bit 2 Multiline, but bit 2 is checked only when bit 1
            // is clear, so flags 3 gives Singleline alone while flags 6 gives Multiline with
            // IgnoreCase.
            bool notSet = !((flags & 1) == 1);
            if (!notSet) {
                options |= System.Text.RegularExpressions.RegexOptions.Singleline;
            } else {
                notSet = !((flags & 2) == 2);
                if (!notSet) {
                    options |= System.Text.RegularExpressions.RegexOptions.Multiline;
                }
            }
            notSet = !((flags & 4) == 4);
            if (!notSet) {
                options |= System.Text.RegularExpressions.RegexOptions.IgnoreCase;
            }
            // CultureInvariant is added whatever the flags are.
            options |= System.Text.RegularExpressions.RegexOptions.CultureInvariant;
            this.pattern = pattern;
        }
        public MatchResultSet Matches(string input) {
            // The pattern is parsed by the static Regex.Matches on each call.
            MatchResultSet result = new MatchResultSet(input, System.Text.RegularExpressions.Regex.Matches(input, this.pattern, options));
            return result;
        }
    }
}
