/*
 * Wraps a regex pattern with flag-derived options and returns all matches in an input as a
 * MatchSet built from the input and its matches.
 */
using System.Text.RegularExpressions;

namespace App.Failures
{
	internal sealed class PatternMatcher
	{
		public PatternMatcher(string pattern) : this(pattern, 0)
		{
		}
		
		private string pattern = "";
		
		private RegexOptions options = RegexOptions.None;
		
		
		public PatternMatcher(string pattern, int flags)
		{
			this.options = RegexOptions.None;
			// Bit 1 gives Singleline, and bit 2 gives Multiline only when bit 1 is clear, so flags
			// 3 yield Singleline alone.
			bool flag = (flags & 1) == 1;
			if (flag)
			{
				this.options |= RegexOptions.Singleline;
			}
			else
			{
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
		public MatchSet Match(string input)
		{
			// The pattern is first parsed here, so an invalid pattern throws only when Match is
			// called.
			MatchSet result = new MatchSet(input, Regex.Matches(input, this.pattern, this.options));
			return result;
		}
	}
}
