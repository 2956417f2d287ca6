/*
 * Wraps a .NET regular expression. The constructor turns an integer bit set into RegexOptions, and
 * Match runs the stored pattern over an input and passes the input and all its matches to a
 * MatchResult.
 */
namespace App.Channels {
    internal sealed class PatternMatcher {
        //---------variables
        private System.Text.RegularExpressions.RegexOptions options = System.Text.RegularExpressions.RegexOptions.None;
        private string pattern = "";
		//--------------------------methods
        public PatternMatcher (string pattern) : this(pattern,0) {
		}
		public PatternMatcher (string pattern, int flags) {
			this.options = System.Text.RegularExpressions.RegexOptions.None;
			// Bit 1 selects Singleline, and when it is set bit 2 (Multiline) is ignored, so flags
			// 3 gives Singleline only.
			bool flag = (flags & 1) == 1;
			if (flag) {
				this.options |= System.Text.RegularExpressions.RegexOptions.Singleline;
			} else {
				flag = ((flags & 2) == 2);
				if (flag) {
					this.options |= System.Text.RegularExpressions.RegexOptions.Multiline;
				}
			}
			// Bit 4 adds IgnoreCase, so flags 6 gives Multiline plus IgnoreCase.
			flag = ((flags & 4) == 4);
			if (flag) {
				this.options |= System.Text.RegularExpressions.RegexOptions.IgnoreCase;
			}
			// Added for every flags value, so case-insensitive matching does not depend on the
			// current culture.
			this.options |= System.Text.RegularExpressions.RegexOptions.CultureInvariant;
			this.pattern = pattern;
        }
        public MatchResult Match(string input) {
            MatchResult result = new MatchResult(input,System.Text.RegularExpressions.Regex.Matches(input, this.pattern, this.options));
            return result;    
        }
        
    }
}
