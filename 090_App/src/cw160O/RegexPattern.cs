/*
 * Compiles nothing up front: it keeps a pattern plus regex options decoded from integer flag bits,
 * then hands each input and its full match collection to yPO.
 */
using System.Text.RegularExpressions;

namespace cw160O {
    internal sealed class RegexPattern {
        public RegexPattern(string pattern)
            : this(pattern, 0) { }

        private RegexOptions options = RegexOptions.None;
        private string pattern = "";

        public RegexPattern(string pattern, int flags) {
            this.options = RegexOptions.None;
            // Bit 1 takes precedence, so flags 3 yields Singleline only, never Multiline.
            if ((flags & 1) == 1) {
                this.options |= RegexOptions.Singleline;
            } else if ((flags & 2) == 2) {
                this.options |= RegexOptions.Multiline;
            }
            if ((flags & 4) == 4) {
                this.options |= RegexOptions.IgnoreCase;
            }
            // Added for every flag value, so case-insensitive matching ignores the current
            // culture.
            this.options |= RegexOptions.CultureInvariant;
            this.pattern = pattern;
        }

        public yPO Matches(string input) {
            yPO result = new yPO(input, Regex.Matches(input, this.pattern, this.options));
            return result;
        }
    }
}
