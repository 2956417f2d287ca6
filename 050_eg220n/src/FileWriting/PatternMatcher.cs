/*
 * Builds regex options from a bit-flag integer once at construction, then each FindMatches call
 * runs the stored pattern over an input and wraps every match in a MatchResult.
 */
namespace FileWriting {
    using System.Text.RegularExpressions;
    
    internal sealed class PatternMatcher {
        /// <summary>
        /// Passes 0, so only CultureInvariant applies.
        /// </summary>
        public PatternMatcher(string pattern) : 
        this(pattern, 0) {
        }
        
        // Lexical Modifiers
        private RegexOptions options = RegexOptions.None;
        
        private string pattern = @"";
        
        /// <summary>
        // Extend the constructor to include pre-parsed lexical modifiers.
        /// <param name="modifiers">Lexical Modifiers</param>
        /// </summary>
        public PatternMatcher(string pattern, int modifiers) {
            options = RegexOptions.None;
            // Bit 1 chooses Singleline and, when set, bit 2 is ignored: modifiers 3 gives
            // Singleline only.
            if (((modifiers & 1) 
                        == 1)) {
                
                options = (options 
                            | RegexOptions.Singleline);
            }
            else {
                if (((modifiers & 2) 
                            == 2)) {
                    
                    options = (options 
                                | RegexOptions.Multiline);
                }
            }
            // Bit 4 is independent: modifiers 7 gives Singleline, IgnoreCase and CultureInvariant.
            if (((modifiers & 4) 
                        == 4)) {
                options = (options 
                            | RegexOptions.IgnoreCase);
            }
            options = (options 
                        | RegexOptions.CultureInvariant);
            this.pattern = pattern;
        }
        
        public MatchResult FindMatches(string input) {
            // The pattern is first parsed here, so an invalid pattern throws ArgumentException on
            // this call rather than in the constructor.
            MatchResult result = new MatchResult(input, Regex.Matches(input, this.pattern, options));
            return result;
        }
    }
}
