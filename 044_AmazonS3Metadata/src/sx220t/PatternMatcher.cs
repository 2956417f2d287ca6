/*
 * Turns an integer bit-flag set into RegexOptions and runs the stored pattern over a given text,
 * returning the text and its matches wrapped in an NZL.
 */
using System.Text.RegularExpressions;
namespace sx220t {
	internal sealed class PatternMatcher {
		public PatternMatcher(string pattern) : this(pattern, 0) {
		}
		private RegexOptions options = RegexOptions.None;
		private string regexPattern = "";
		public PatternMatcher(string pattern, int flags) {
			this.options = RegexOptions.None;
			// Bit 1 selects Singleline, and bit 2 adds Multiline only when bit 1 is clear, so
			// flags 3 yields Singleline alone.
			bool flagClear = !((flags & 1) == 1);
			if (!flagClear) {
				this.options |= RegexOptions.Singleline;
			} else {
				flagClear = !((flags & 2) == 2);
				if (!flagClear) {
					this.options |= RegexOptions.Multiline;
				}
			}

			// Bit 4 adds IgnoreCase whatever the other bits are.
			flagClear = !((flags & 4) == 4);
			if (!flagClear) {
				this.options |= RegexOptions.IgnoreCase;
			}


			this.options |= RegexOptions.CultureInvariant;
			this.regexPattern = pattern;
		}

		public NZL FindMatches(string text) {
			NZL result = new NZL(text, Regex.Matches(text, this.regexPattern, this.options));
			return result;
		}
	}
}
