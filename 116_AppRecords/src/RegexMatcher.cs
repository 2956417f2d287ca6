/*
 * Turns an integer flag word into regex options plus a stored pattern, then matches input strings
 * and wraps the matches with their input.
 */
namespace App.Records
{
    using System.Data.SqlTypes;
    using System.Text.RegularExpressions;
    
    
    internal sealed class RegexMatcher {
		public RegexMatcher(string expression) :this(expression, 0) {
        }
        
        private System.Text.RegularExpressions.RegexOptions _opts = System.Text.RegularExpressions.RegexOptions.None;
        private string _pattern = "";

		public RegexMatcher(string pattern, int options) {
			_opts = (System.Text.RegularExpressions.RegexOptions.None);

			// Bit 1 means Singleline, and only when it is clear is bit 2 checked for Multiline, so
			// options 3 yields Singleline alone.
			bool isSinglelineRE=((options & 1) == 1);
			if (isSinglelineRE) {
				_opts |= (System.Text.RegularExpressions.RegexOptions.Singleline);
			} else {
				bool isMultilineRE = ((options & 2) == 2);
				if (isMultilineRE){
					_opts |= (System.Text.RegularExpressions.RegexOptions.Multiline);
				}
			}

			// Bit 4 adds IgnoreCase on its own, so options 5 yields Singleline and IgnoreCase.
			bool isIgnorecaseRE=((options & 4) == 4);
			if (isIgnorecaseRE) {
				_opts |= (System.Text.RegularExpressions.RegexOptions.IgnoreCase);
			}

			 _opts |= (System.Text.RegularExpressions.RegexOptions.CultureInvariant);

			_pattern = pattern;
		}
		
		public App.Records.PatternMatches FindMatches(string input){
			// An invalid pattern only raises ArgumentException here, not in the constructor.
			App.Records.PatternMatches ret = new App.Records.PatternMatches(input, System.Text.RegularExpressions.Regex.Matches(input, _pattern, _opts));
			return ret;
		}


    }
}
