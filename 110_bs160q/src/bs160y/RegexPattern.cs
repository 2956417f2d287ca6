/*
 * Stores a regular expression pattern with options built from integer flag bits, then runs it over
 * input text and wraps every match with that text in a JeF.
 */
using System.Text.RegularExpressions;

namespace bs160y {
    internal sealed class RegexPattern {
        public RegexPattern(string pattern) : this(pattern, 0) {
        }

        private System.Text.RegularExpressions.RegexOptions options = System.Text.RegularExpressions.RegexOptions.None;

        private string pattern = "";

        public RegexPattern(string pattern, int flags) {
            this.options = System.Text.RegularExpressions.RegexOptions.None;

            // Bit 1 wins over bit 2, so flags 3 yields Singleline only, never both.
            if ((flags & 1) == 1) {
                this.options |= System.Text.RegularExpressions.RegexOptions.Singleline;
            } else if ((flags & 2) == 2) {
                this.options |= System.Text.RegularExpressions.RegexOptions.Multiline;
            }

            if ((flags & 4) == 4) {
                this.options |= System.Text.RegularExpressions.RegexOptions.IgnoreCase;
            }

            // Added for every flag value, so IgnoreCase does not depend on the current culture.
            this.options |= System.Text.RegularExpressions.RegexOptions.CultureInvariant;

            this.pattern = pattern;
        }

        public JeF Matches(string input) {
            // The pattern is only parsed here, so an invalid pattern throws at match time rather
            // than in the constructor.
            JeF result = new JeF(input, System.Text.RegularExpressions.Regex.Matches(input, this.pattern, this.options));
            return result;
        }
    }
}
