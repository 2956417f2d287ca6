/*
 * Turns a pattern string and integer flags into .NET RegexOptions once, at construction, so each
 * Match call runs Regex.Matches on its input and hands the input and the match collection to a new
 * BCn.
 */
namespace rno150c {
    internal sealed class RegexPattern {
        public RegexPattern(string pattern) : this(pattern, 0) {
        }
        private System.Text.RegularExpressions.RegexOptions options = System.Text.RegularExpressions.RegexOptions.None;
        private string patternText = "";
        public RegexPattern(string pattern, int flags) {
            options = System.Text.RegularExpressions.RegexOptions.None;
            // Bit 1 selects Singleline, and bit 2 adds Multiline only when bit 1 is clear, so
            // flags 3 give Singleline alone.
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
            // CultureInvariant is always added, so flags 0 yield only that option.
            options |= System.Text.RegularExpressions.RegexOptions.CultureInvariant;
            this.patternText = pattern;
        }
        public BCn Match(string input) {
            BCn result = new BCn(input, System.Text.RegularExpressions.Regex.Matches(input, this.patternText, options));
            return result;
        }
    }
}
