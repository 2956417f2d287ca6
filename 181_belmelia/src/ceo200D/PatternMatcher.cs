/*
 * Turns an integer bit set into regex options and stores a pattern, then scans input strings with
 * it and passes the input and its matches to fce.
 */
namespace ceo200D {
    sealed class PatternMatcher {
        public PatternMatcher(string pattern)
            : this(pattern, 0) {
        }
        private System.Text.RegularExpressions.RegexOptions options = System.Text.RegularExpressions.RegexOptions.None;
        private string patternText = "";
        public PatternMatcher(string pattern, int flags) // one, singleline; two, multiline; four, ignorecase
            {
            options = System.Text.RegularExpressions.RegexOptions.None;
            // Because of the else, bit 1 wins over bit 2: flags 3 gives Singleline alone, while
            // flags 6 gives Multiline plus IgnoreCase.
            if ((flags & 1) == 1) {
                options |= System.Text.RegularExpressions.RegexOptions.Singleline;
            }
            else if ((flags & 2) == 2) {
                options |= System.Text.RegularExpressions.RegexOptions.Multiline;
            }
            if ((flags & 4) == 4) {
                options |= System.Text.RegularExpressions.RegexOptions.IgnoreCase;
            }
            // Added for every flag value, so IgnoreCase does not vary with the current culture.
            options |= System.Text.RegularExpressions.RegexOptions.CultureInvariant;
            patternText = pattern;
        }
        public fce Match(string input) {
            fce result = new fce(input,
                System.Text.RegularExpressions.Regex.Matches(input, patternText, options));
            return result;
        }

    }

}
