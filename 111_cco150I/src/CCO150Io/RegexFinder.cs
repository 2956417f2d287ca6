/*
 * Turns integer flags into .NET regex options for a stored pattern, then finds every match in an
 * input and hands the input and matches to a MatchSet.
 */
using System.Text.RegularExpressions;

namespace CCO150Io {
	internal sealed class RegexFinder {
		private RegexOptions options = RegexOptions.None;
		private string pattern = "";

		public RegexFinder(string pattern)
		  : this(pattern, 0) {
		}

		public RegexFinder(string pattern, int flags) {
			this.options = RegexOptions.None;

			// Bit 1 takes precedence over bit 2, so flags 3 gives Singleline without Multiline;
			// bit 4 adds IgnoreCase independently.
			if ((flags & 1) == 1)
				options |= RegexOptions.Singleline;
			else if ((flags & 2) == 2)
				options |= RegexOptions.Multiline;

			if ((flags & 4) == 4)
				options |= RegexOptions.IgnoreCase;

			options |= RegexOptions.CultureInvariant;

			this.pattern = pattern;
		}

		public MatchSet FindAll(string input) {
			MatchSet result = new MatchSet(input, Regex.Matches(input, pattern, this.options));
			return result;
		}
	}
}//EOC
