/*
 * Builds regex options from integer flag bits, runs the stored pattern over input, and lets a
 * static helper either return the input unchanged or pass the replacement to the resulting match
 * set.
 */
namespace App.Models {
    internal sealed class PatternReplacer {
        public PatternReplacer(string pattern) : this(pattern, 0) {
        }
        private System.Text.RegularExpressions.RegexOptions options = System.Text.RegularExpressions.RegexOptions.None;
        private string pattern = "";
        public PatternReplacer(string pattern, int flags) {
            options = System.Text.RegularExpressions.RegexOptions.None;
            // Bit 1 selects Singleline, and bit 2 adds Multiline only when bit 1 is clear, so
            // flags 3 yields Singleline alone.
            if ((flags & 1) == 1) {
                options |= System.Text.RegularExpressions.RegexOptions.Singleline;
            } else if ((flags & 2) == 2) {
                options |= System.Text.RegularExpressions.RegexOptions.Multiline;
            }
            // Bit 4 adds IgnoreCase on its own, so flags 5 yields Singleline plus IgnoreCase.
            if ((flags & 4) == 4) {
                options |= System.Text.RegularExpressions.RegexOptions.IgnoreCase;
            }
            options |= System.Text.RegularExpressions.RegexOptions.CultureInvariant;
            this.pattern = pattern;
        }
        public RegexMatchSet Match(string input) {
            // The match set keeps the original input alongside the matches.
            return new RegexMatchSet(input, System.Text.RegularExpressions.Regex.Matches(input, pattern, options));
        }
        public static string ReplaceWith(string input, string pattern, string replacement) {
            PatternReplacer replacer = new PatternReplacer(pattern);
            RegexMatchSet matches = replacer.Match(input);
            // When e() is false, the input string comes back as the same object.
            if (!matches.e()) {
                return input;
            }
            return matches.J(replacement);
        }
    }
}
