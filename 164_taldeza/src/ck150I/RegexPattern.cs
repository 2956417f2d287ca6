/*
 * Holds a regular expression pattern with options built from integer flags and runs it over input
 * text; the static Replace matches with no flags set and returns the input unchanged when q is
 * false, otherwise W's result.
 */
namespace ck150I {
    internal sealed class RegexPattern {
        public RegexPattern(string pattern) : this(pattern, 0) {
        }
        private System.Text.RegularExpressions.RegexOptions options = System.Text.RegularExpressions.RegexOptions.None;
        private string pattern = "";
        public RegexPattern(string pattern, int flags) {
            options = System.Text.RegularExpressions.RegexOptions.None;
            // Bit 2 is tested only when bit 1 is clear, so flags 3 gives Singleline without
            // Multiline.
            bool notSet = !((flags & 1) == 1);
            if (!notSet) {
                options |= System.Text.RegularExpressions.RegexOptions.Singleline;
            } else {
                notSet = !((flags & 2) == 2);
                if (!notSet) {
                    options |= System.Text.RegularExpressions.RegexOptions.Multiline;
                }
            }
            // Bit 4 adds IgnoreCase regardless of the other bits, so flags 5 gives Singleline with
            // IgnoreCase.
            notSet = !((flags & 4) == 4);
            if (!notSet) {
                options |= System.Text.RegularExpressions.RegexOptions.IgnoreCase;
            }
            options |= System.Text.RegularExpressions.RegexOptions.CultureInvariant;
            this.pattern = pattern;
        }
        public lgX Match(string input) {
            // Each call passes the pattern string and options to the static Regex.Matches, so no
            // Regex instance is kept by this class.
            lgX matches = new lgX(input, System.Text.RegularExpressions.Regex.Matches(input, pattern, options));
            return matches;
        }
        public static string Replace(string input, string pattern, string replacement) {
            RegexPattern regex = new RegexPattern(pattern, 0);
            lgX matches = regex.Match(input);
            string result;
            bool found = matches.q();
            if (!found) {
                result = input;
            } else {
                result = matches.W(replacement);
            }
            return result;
        }
    }
}
