/*
 * Converts a flag bitmask to RegexOptions once, then matches the stored pattern on each Search.
 */
using System.Text.RegularExpressions;

namespace Records
{
	internal sealed class PatternMatcher
	{
		private RegexOptions options = RegexOptions.None;
		private string pattern = "";

		public PatternMatcher(string pattern) : this(pattern, 0)
		{
		}

		public PatternMatcher(string pattern, int flags)
		{
			options = RegexOptions.None;
			// Bit 1 wins over bit 2, so flags 3 gives Singleline only.
			if ((flags & 1) == 1)
			{
				options |= RegexOptions.Singleline;
			}
			else if ((flags & 2) == 2)
			{
				options |= RegexOptions.Multiline;
			}
			if ((flags & 4) == 4)
			{
				options |= RegexOptions.IgnoreCase;
			}
			options |= RegexOptions.CultureInvariant;
			this.pattern = pattern;
		}

		public MatchResult Search(string input)
		{
			// The pattern is parsed on each call, so an invalid one throws here.
			MatchResult result = new MatchResult(input, Regex.Matches(input, pattern, options));
			return result;
		}
	}
}
