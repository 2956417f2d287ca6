/*
 * Holds a regex pattern and option flags, then finds every match in input text, returning them
 * with that input in a MatchResult.
 */
using System.Xml.Serialization;
using System.Security.Permissions;
using System.Resources;
using System.Data.Common;

namespace ProviderMetadata {
	internal sealed class RegexMatcher {
		public RegexMatcher(string pattern) : this(pattern, 0) {}
		private System.Text.RegularExpressions.RegexOptions options = System.Text.RegularExpressions.RegexOptions.None;
		private string pattern = "";
		public RegexMatcher(string pattern, int flags) {
			options = System.Text.RegularExpressions.RegexOptions.None;
			// Bit 1 (Singleline) wins over bit 2 (Multiline), so flags 3 gives only Singleline;
			// bit 4 adds IgnoreCase on its own.
			if((flags & 1) == 1) options |= System.Text.RegularExpressions.RegexOptions.Singleline;
			else if((flags & 2) == 2) options |= System.Text.RegularExpressions.RegexOptions.Multiline;
			if((flags & 4) == 4) options |= System.Text.RegularExpressions.RegexOptions.IgnoreCase;
			options |= System.Text.RegularExpressions.RegexOptions.CultureInvariant;
			this.pattern = pattern;
		}
		public MatchResult FindMatches(string input) {
			MatchResult result = new MatchResult(
				input, System.Text.RegularExpressions.Regex.Matches(input, pattern, options));
			return result;
		}
	}
}
