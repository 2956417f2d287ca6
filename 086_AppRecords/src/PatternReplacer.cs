/*
 * Wraps a regex pattern and option bits, runs it over input to build a MatchSet, and offers a
 * static shortcut that matches with no flags and either returns the input or passes the
 * replacement template on.
 */
namespace App.Records {
    internal sealed class PatternReplacer {
        public PatternReplacer(string pattern) : this(pattern, 0) {
        } // ctor
        private System.Text.RegularExpressions.RegexOptions options = System.Text.RegularExpressions.RegexOptions.None; // opt
        private string expression = ""; // exp
        public PatternReplacer(string pattern, int flags) {
            // setup
            options = System.Text.RegularExpressions.RegexOptions.None;
            // Bit 1 wins over bit 2, so flags 3 gives Singleline only and flags 6 gives Multiline
            // plus IgnoreCase.
            if ((flags & 1) == 1)
                options |= System.Text.RegularExpressions.RegexOptions.Singleline;
            else if ((flags & 2) == 2)
                options |= System.Text.RegularExpressions.RegexOptions.Multiline;
            if ((flags & 4) == 4)
                options |= System.Text.RegularExpressions.RegexOptions.IgnoreCase;
            // Always added, so IgnoreCase folding does not follow the current culture.
            options |= System.Text.RegularExpressions.RegexOptions.CultureInvariant;
            // The pattern is not checked here, so a bad pattern throws only when Match runs.
            expression = pattern;
        } // ctor
        public MatchSet Match(string input) {
            // regex
            MatchSet result = new MatchSet(input, System.Text.RegularExpressions.Regex.Matches(input, expression, options));
            return result;
        }
        public static string ReplaceIfMatched(string input, string pattern, string replacement) {
            // build
            PatternReplacer replacer = new PatternReplacer(pattern, 0); // regex template
            MatchSet matches = replacer.Match(input); // find all
            if (!matches.U()) { // if not match
                // This path hands back the same input instance.
                return input;
            }
            return matches.r(replacement); // set all values with given template
        }
    } // PatternReplacer
}
