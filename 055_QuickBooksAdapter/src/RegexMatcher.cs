/*
 * Wraps a regex pattern with options decoded from an integer flag set, then runs it against input
 * strings, handing the input and its matches to MatchResult.
 */
namespace QuickBooksAdapter
{
	internal sealed class RegexMatcher
	{
		public RegexMatcher(string pattern) : this(pattern, 0)
		{
		}
		private System.Text.RegularExpressions.RegexOptions options = System.Text.RegularExpressions.RegexOptions.None;
		private string pattern = "";
		public RegexMatcher(string pattern, int flags)
		{
			options = System.Text.RegularExpressions.RegexOptions.None;
			// Bit 1 selects Singleline and, when set, keeps bit 2 from being read, so flags 3
			// yields Singleline alone.
			bool flagMissing = !((flags & 1) == 1);
			if (!flagMissing)
			{
				options |= System.Text.RegularExpressions.RegexOptions.Singleline;
			}
			else
			{
				flagMissing = !((flags & 2) == 2);
				if (!flagMissing)
				{
					options |= System.Text.RegularExpressions.RegexOptions.Multiline;
				}
			}
			// Bit 4 adds IgnoreCase whatever the first two bits hold.
			flagMissing = !((flags & 4) == 4);
			if (!flagMissing)
			{
				options |= System.Text.RegularExpressions.RegexOptions.IgnoreCase;
			}
			options |= System.Text.RegularExpressions.RegexOptions.CultureInvariant;
			this.pattern = pattern;
		}
		public MatchResult FindMatches(string input)
		{
			MatchResult result = new MatchResult(input, System.Text.RegularExpressions.Regex.Matches(input, pattern, options));
			return result;
		}
	}
}
