/*
 * Holds a regular expression pattern with options derived from integer flag bits, and returns all
 * matches in an input as a qLq built from that input.
 */
namespace rzo150a {
    internal sealed class RegexPattern {
        public RegexPattern(string pattern) : this(pattern, 0) {
        }
        private System.Text.RegularExpressions.RegexOptions options = System.Text.RegularExpressions.RegexOptions.None;
        private string patternText = "";
        public RegexPattern(string pattern, int flags) {
            options = System.Text.RegularExpressions.RegexOptions.None;
            // Bit 1 selects Singleline and then bit 2 is ignored, so flags 3 yields only
            // Singleline; bit 2 alone yields Multiline.
            bool notSet = !((flags & 1) == 1);
            if (!notSet) {
                options |= System.Text.RegularExpressions.RegexOptions.Singleline;
            } else {
                notSet = !((flags & 2) == 2);
                if (!notSet) {
                    options |= System.Text.RegularExpressions.RegexOptions.Multiline;
                }
            }
            // Bit 4 adds IgnoreCase regardless of the other bits, so flags 6 yields Multiline plus
            // IgnoreCase.
            notSet = !((flags & 4) == 4);
            if (!notSet) {
                options |= System.Text.RegularExpressions.RegexOptions.IgnoreCase;
            }
            // CultureInvariant is added for every flag value, including 0.
            options |= System.Text.RegularExpressions.RegexOptions.CultureInvariant;
            patternText = pattern;
        }
        public qLq Matches(string input) {
            qLq result = new qLq(input, System.Text.RegularExpressions.Regex.Matches(input, patternText, options));
            return result;
        }
    }
}
