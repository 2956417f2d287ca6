/*
 * Turns a regex pattern and bit flags into RegexOptions once, then FindMatches runs the pattern
 * over an input and wraps the input and its matches in a MatchResult.
 */
namespace QueryEngine
{
	internal sealed class PatternMatcher2
	{
		public PatternMatcher2(string pattern) : this(pattern, 0)
		{
		}

		public PatternMatcher2(string pattern, int flags)
		{
			// Bit 1 wins over bit 2, so flags 3 gives Singleline without Multiline; bit 4 adds
			// IgnoreCase on its own.
			bool flag = (flags & 1) == 1;
			if (flag)
			{
				this.options |= System.Text.RegularExpressions.RegexOptions.Singleline;
			}
			else
			{
				bool flag2 = (flags & 2) == 2;
				if (flag2)
				{
					this.options |= System.Text.RegularExpressions.RegexOptions.Multiline;
				}
			}
			bool flag3 = (flags & 4) == 4;
			if (flag3)
			{
				this.options |= System.Text.RegularExpressions.RegexOptions.IgnoreCase;
			}
			// Added for every flags value, including 0.
			this.options |= System.Text.RegularExpressions.RegexOptions.CultureInvariant;
			this.pattern = pattern;
		}

		public MatchResult FindMatches(string input)
		{
			return new MatchResult(input, System.Text.RegularExpressions.Regex.Matches(input, this.pattern, this.options));
		}

		private System.Text.RegularExpressions.RegexOptions options = System.Text.RegularExpressions.RegexOptions.None;

		private string pattern = "";
	}
}
