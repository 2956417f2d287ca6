/*
 * Builds a .NET regular expression from a pattern and an integer of bit flags, then matches or
 * replaces text with it. The constructor maps bit 1 to Singleline, bit 2 to Multiline and bit 4 to
 * IgnoreCase, and always adds CultureInvariant. Match runs Regex.Matches with those options and
 * passes the input and results to Or. Replace uses flags 0 and returns the input unchanged when
 * R() is false.
 */
namespace calneRen {
	internal sealed class RegexPattern {
		/// <summary>
		/// Flags 0 leaves CultureInvariant as the only option set.
		/// </summary>
		public RegexPattern(string pattern) : this(pattern, 0) {
		}
		private System.Text.RegularExpressions.RegexOptions options = System.Text.RegularExpressions.RegexOptions.None;
		private string patternText="";
		public RegexPattern(string pattern,int flags) {
			options = System.Text.RegularExpressions.RegexOptions.None;
			bool unset= !((flags & 1) == 1);
			if (!unset) {
				options |= System.Text.RegularExpressions.RegexOptions.Singleline;
			}
			{
				// Multiline applies whenever bit 2 is set, so flags 3 gives Singleline and Multiline.
				unset= !((flags & 2) == 2);
				if (!unset) {
					options |= System.Text.RegularExpressions.RegexOptions.Multiline;
				}
			}
			// Flags 5 (binary 101) yields Singleline and IgnoreCase but not Multiline.
			unset= !((flags & 4) == 4);
			if (!unset) {
				options |= System.Text.RegularExpressions.RegexOptions.IgnoreCase;
			}
			options |= System.Text.RegularExpressions.RegexOptions.CultureInvariant;
			patternText = pattern;
		}
		public Or Match(string input){Or matches = new Or(input, System.Text.RegularExpressions.Regex.Matches(input,patternText,options)); return matches;}
		public static string Replace(string input, string pattern, string replacement) {RegexPattern regex = new RegexPattern(pattern,0); Or matches=regex.Match(input); string result; bool found=matches.R(); if (!found) {result = input;
		} else {result = matches.R(replacement);
		} return result;
		}
	}
}
