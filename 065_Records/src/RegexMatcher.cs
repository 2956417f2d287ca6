/*
 * Wraps .NET regular expressions: a matcher stores a pattern plus options built from integer flag
 * bits, and Match wraps the input and its match collection in a MatchResult. ReplaceIfMatch chains
 * both with no flags, returning either the result's output or the untouched input.
 */
namespace Records {
    
    
    internal sealed class RegexMatcher {
        
        private System.Text.RegularExpressions.RegexOptions options = System.Text.RegularExpressions.RegexOptions.None;

        private string pattern = "";
        
        public RegexMatcher(string pattern) : 
                this(pattern, 0) {
        }
        
        /// <summary>
        /// Bit 1 selects Singleline, bit 2 Multiline, bit 4 IgnoreCase; flags 3 yields only
        /// Singleline because bit 2 is checked in the else branch.
        /// </summary>
        public RegexMatcher(string pattern, int flags) {
            this.options = System.Text.RegularExpressions.RegexOptions.None;
            if (((flags & 1) 
                        == 1)) {
                this.options = (this.options | System.Text.RegularExpressions.RegexOptions.Singleline);
            }
            else if (((flags & 2) 
                        == 2)) {
                this.options = (this.options | System.Text.RegularExpressions.RegexOptions.Multiline);
            }
            if (((flags & 4) 
                        == 4)) {
                this.options = (this.options | System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            }
            // Added for every flag value, including zero.
            this.options = (this.options | System.Text.RegularExpressions.RegexOptions.CultureInvariant);
            this.pattern = pattern;
        }
        
        public MatchResult Match(string input) {
            // The static Matches call parses the pattern on each call, so an invalid pattern
            // throws here, not in the constructor.
            MatchResult result = new MatchResult(input, System.Text.RegularExpressions.Regex.Matches(input, this.pattern, this.options));
            return result;
        }

        public static string ReplaceIfMatch(string input, string pattern, string replacement) {
            Records.RegexMatcher matcher = new Records.RegexMatcher(pattern, 0);
            Records.MatchResult result = matcher.Match(input);
            string output;
            // When l() is false the input is returned as is.
            if (result.l()) {
                output = result.H(replacement);
            } else {
                output = input;
            }
            return output;
        }
    }
}
