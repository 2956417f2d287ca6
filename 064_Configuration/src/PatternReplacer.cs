/*
 * Turns an integer flag mask into RegexOptions, then runs the stored pattern over inputs and wraps
 * the matches in a MatchSet; ReplaceMatches chains both with flags 0.
 */
using System.Text.RegularExpressions;

namespace Configuration
{
	internal sealed class PatternReplacer
	{
		public PatternReplacer(string pattern): this(pattern, 0)
		{
		}
		private System.Text.RegularExpressions.RegexOptions options = System.Text.RegularExpressions.RegexOptions.None;
		private string pattern = "";
		public PatternReplacer(string pattern, int flags)
		{
			this.options = System.Text.RegularExpressions.RegexOptions.None;
			// Bit 1 selects Singleline and wins over bit 2, so flags 3 yields Singleline only.
			bool flag = (flags & 1) == 1;
			if (flag)
			{
				this.options |= System.Text.RegularExpressions.RegexOptions.Singleline;
			}
			else
			{
				flag = ((flags & 2) == 2);
				if (flag)
				{
					this.options |= System.Text.RegularExpressions.RegexOptions.Multiline;
				}
			}
			// Bit 4 adds IgnoreCase on its own; flags 6 gives Multiline plus IgnoreCase.
			flag = ((flags & 4) == 4);
			if (flag)
			{
				this.options |= System.Text.RegularExpressions.RegexOptions.IgnoreCase;
			}
			// CultureInvariant is added for every mask, including 0.
			this.options |= System.Text.RegularExpressions.RegexOptions.CultureInvariant;
			this.pattern = pattern;
		}
		public MatchSet FindMatches(string input)
		{
			// The pattern is only parsed here, so an invalid pattern throws on this call, not in
			// the constructor.
			MatchSet result = new MatchSet(input, System.Text.RegularExpressions.Regex.Matches(input, this.pattern, this.options));
			return result;
		}
		public static string ReplaceMatches(string input, string pattern, string replacement)
		{
			PatternReplacer replacer = new PatternReplacer(pattern, 0);
			MatchSet matches = replacer.FindMatches(input);
			string result;
			// When I() is false, the input is returned unchanged and x is not called.
			bool flag = !matches.I();
			if (flag)
			{
				result = input;
			}
			else
			{
				result = matches.x(replacement);
			}
			return result;
		}
	}
}
