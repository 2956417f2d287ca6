/*
 * Turns integer flag bits into RegexOptions once at construction, then FindAll applies the stored
 * pattern and options to each input and wraps the matches in PatternMatches.
 */
namespace App.Messaging {
    internal sealed class PatternMatcher {
        public PatternMatcher(string pattern) : this(pattern, 0) {
        }
        private System.Text.RegularExpressions.RegexOptions options = System.Text.RegularExpressions.RegexOptions.None;
        private string pattern = "";
        public PatternMatcher(string pattern, int flags) {
            options = System.Text.RegularExpressions.RegexOptions.None;
            // Bit 1 selects Singleline. Bit 2 (Multiline) is checked only when bit 1 is clear, so
            // flags 3 yields Singleline alone.
            bool notSet = !((flags & 1) == 1);
            if (!notSet) {
                options |= System.Text.RegularExpressions.RegexOptions.Singleline;
            } else {
                notSet = !((flags & 2) == 2);
                if (!notSet) {
                    options |= System.Text.RegularExpressions.RegexOptions.Multiline;
                }
            }
            // Bit 4 adds IgnoreCase on its own. For example, flags 5 gives Singleline, IgnoreCase
            // and CultureInvariant.
            notSet = !((flags & 4) == 4);
            if (!notSet) {
                options |= System.Text.RegularExpressions.RegexOptions.IgnoreCase;
            }
            options |= System.Text.RegularExpressions.RegexOptions.CultureInvariant;
            this.pattern = pattern;
        }
        public PatternMatches FindAll(string input) {
            // The static Regex.Matches parses the pattern here, so an invalid pattern throws on
            // the first FindAll call rather than in the constructor.
            PatternMatches matches = new PatternMatches(input, System.Text.RegularExpressions.Regex.Matches(input, pattern, options));
            return matches;
        }
    }
}
