/*
 * Holds a regular expression pattern with options chosen from bit flags, and tests it through the
 * static Regex.IsMatch on each call.
 */
using System.Text.RegularExpressions;
namespace QueryEngine {
	using QueryEngine;
	internal class PatternMatcher2 {
		RegexOptions options = RegexOptions.None;
		string pattern = "";
		public PatternMatcher2(string regexPattern,int flags) {
			options = RegexOptions.None;
			// Bit 1 selects Singleline and takes precedence, so flags 3 gives Singleline only,
			// while 2 alone gives Multiline. Bit 4 adds IgnoreCase, and CultureInvariant is always
			// added.
			bool flag = (flags & 1)==1;
			if (flag) {
				options |= RegexOptions.Singleline;
			} else {
				flag = (flags & 2)==2;
				if (flag) {
					options |= RegexOptions.Multiline;
				}
			}
			flag = (flags & 4)==4;
			if (flag) {
				options |= RegexOptions.IgnoreCase;
			}
			options |= RegexOptions.CultureInvariant;
			pattern = regexPattern;
		}
		public bool IsMatch(string text) {
			bool matched = Regex.IsMatch(text,pattern,options);
			return matched;
		}
	}
}
