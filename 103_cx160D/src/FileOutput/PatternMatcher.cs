/*
 * Turns a pattern and a bit-flag integer into .NET regex options, then finds every match of that
 * pattern in each string given to Match.
 */
using System.Text.RegularExpressions;
namespace FileOutput
{
	internal sealed class PatternMatcher
	{
		public PatternMatcher(string pattern) : this(pattern, 0)
		{
		}
        private RegexOptions options = RegexOptions.None;
        private string pattern = "";
        public PatternMatcher(string pattern, int flags)
		{
			this.options = RegexOptions.None;
			// Bit 1 takes priority over bit 2, so flags 3 gives Singleline only and never
			// Multiline, while bit 4 adds IgnoreCase.
			bool flag = (flags & 1) == 1;
			if (flag)
			{
				this.options |= RegexOptions.Singleline;
			}
			else
			{
				flag = (flags & 2) == 2;
				if (flag)
				{
					this.options |= RegexOptions.Multiline;
				}
			}
			flag = (flags & 4) == 4;
			if (flag)
			{
				this.options |= RegexOptions.IgnoreCase;
			}
			// Added for any flags value, including 0.
			this.options |= RegexOptions.CultureInvariant;
			this.pattern = pattern;
		}
		public MatchResult Match(string input)
		{
            MatchResult result = new MatchResult(input, Regex.Matches(input, this.pattern, this.options));
			return result;
		}
	}
}
