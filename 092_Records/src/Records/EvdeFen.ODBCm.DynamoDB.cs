/*
 * Wraps a regex pattern with options picked from a bit mask, then runs it over input strings,
 * returning a MatchResult of the input and all its matches.
 */
using System.Text.RegularExpressions;

namespace Records
{
	internal sealed class RegexMatcher
	{
		public RegexMatcher(string pattern) : this(pattern, 0)
		{
		}

		public RegexMatcher(string pattern, int flags)
		{
			this.options = RegexOptions.None;
			bool flag = (flags & 1) == 1;
			if (flag)
			{
				this.options |= RegexOptions.Singleline;
			}
			else
			{
				// Bit 2 is checked only when bit 1 is clear, so flags 3 gives Singleline without
				// Multiline.
				flag = ((flags & 2) == 2);
				if (flag)
				{
					this.options |= RegexOptions.Multiline;
				}
			}
			flag = ((flags & 4) == 4);
			if (flag)
			{
				this.options |= RegexOptions.IgnoreCase;
			}
			this.options |= RegexOptions.CultureInvariant;
			this.pattern = pattern;
		}

		public MatchResult FindMatches(string input)
		{
			MatchResult matchResult = new MatchResult(input, Regex.Matches(input, this.pattern, this.options));
			return matchResult;
		}

		private RegexOptions options = RegexOptions.None;

		private string pattern = "";
	}
}
