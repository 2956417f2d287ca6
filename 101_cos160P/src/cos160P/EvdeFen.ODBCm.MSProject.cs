/*
 * Holds a regex pattern and option bits chosen at construction, then finds every match in a given
 * input and returns them together with that input as a RegexMatchSet.
 */
using System.Web;

namespace cos160P
{
    sealed class PatternMatcher
	{
		public PatternMatcher(string pattern)
			: this(pattern, 0)
		{
		}
		private System.Text.RegularExpressions.RegexOptions options = System.Text.RegularExpressions.RegexOptions.None;
		private string pattern = "";
		public PatternMatcher(string pattern, int opts)
		{
			options = System.Text.RegularExpressions.RegexOptions.None;
			// Bit 2 (Multiline) is used only when bit 1 is clear, so opts 3 gives Singleline
			// alone.
			if ((opts & 1) == 1)
				options = options | System.Text.RegularExpressions.RegexOptions.Singleline;
			else if ((opts & 2) == 2)
				options = options | System.Text.RegularExpressions.RegexOptions.Multiline;
			if ((opts & 4) == 4)
				options = options | System.Text.RegularExpressions.RegexOptions.IgnoreCase;
			options = options | System.Text.RegularExpressions.RegexOptions.CultureInvariant;
			this.pattern = pattern;
		}

		public RegexMatchSet FindMatches(string input)
		{
			// The pattern is first parsed here, so an invalid pattern throws on this call, not in
			// the constructor.
			RegexMatchSet result = new RegexMatchSet(input, System.Text.RegularExpressions.Regex.Matches(input, pattern, options));
			return result;
		}
	}
}
