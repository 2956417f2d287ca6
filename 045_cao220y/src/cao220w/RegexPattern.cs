namespace cao220w {
    internal sealed class RegexPattern {
        /// <summary>
        /// Delegates with flags 0, so the pattern gets only the CultureInvariant option.
        /// </summary>
        public RegexPattern(string pattern) : this(pattern, 0) {
        }
        private System.Text.RegularExpressions.RegexOptions options = System.Text.RegularExpressions.RegexOptions.None;
        private string patternText = "";
        public RegexPattern(string pattern, int flags) {
            options = System.Text.RegularExpressions.RegexOptions.None;
            bool notSet = !((flags & 1) == 1);
            if (!notSet) {
                options |= System.Text.RegularExpressions.RegexOptions.Singleline;
            } else {
                // Multiline is checked only when bit 1 is clear, so flags 3 yields Singleline
                // alone.
                notSet = !((flags & 2) == 2);
                if (!notSet) {
                    options |= System.Text.RegularExpressions.RegexOptions.Multiline;
                }
            }
            notSet = !((flags & 4) == 4);
            if (!notSet) {
                options |= System.Text.RegularExpressions.RegexOptions.IgnoreCase;
            }
            // Added whatever the flags are, so case-insensitive matching doesn't depend on the
            // current culture.
            options |= System.Text.RegularExpressions.RegexOptions.CultureInvariant;
            patternText = pattern;
        }
        public gJs Matches(string input) {
            // The pattern is only stored by the constructor, so an invalid pattern throws here on
            // the first call, not at construction.
            gJs result = new gJs(input, System.Text.RegularExpressions.Regex.Matches(input, patternText, options));
            return result;
        }
    }
}
