/*
 * Keeps a pattern and an integer flag set mapped to RegexOptions, then wraps all matches of the
 * pattern in an input string, with that input, in an EiY.
 */
using System.Text.RegularExpressions;
namespace rto150g {
    internal sealed class RegexPattern {
        public RegexPattern(string pattern) : this(pattern, 0) {
        }
        private RegexOptions options = RegexOptions.None;
        private string patternText = "";
        public RegexPattern(string pattern, int flags) {
            this.options = RegexOptions.None;
            // Bit 1 overrides bit 2, so flags 3 sets Singleline but not Multiline.
            if ((flags & 1) == 1) {
                this.options |= RegexOptions.Singleline;
            }
            else if ((flags & 2) == 2) {
                this.options |= RegexOptions.Multiline;
            }
            if ((flags & 4) == 4) {
                this.options |= RegexOptions.IgnoreCase;
            }
            // CultureInvariant is added whatever the flags.
            this.options |= RegexOptions.CultureInvariant;
            patternText = pattern;
        }
        public EiY Match(string input) {
            var result = new EiY(input, Regex.Matches(input, patternText, options));
            return result;
        }
    }
}
