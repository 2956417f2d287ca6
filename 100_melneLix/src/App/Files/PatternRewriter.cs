/*
 * Wraps a regex pattern with options chosen from bit flags and collects its matches in a string as
 * a MatchSet; the static helper uses no flags to rewrite input.
 */
using System.Text.RegularExpressions;

namespace App.Files
{
	internal sealed class PatternRewriter
	{
		
		public PatternRewriter(string pattern) : this(pattern, 0)
		{
		}
		
		private RegexOptions options = RegexOptions.None;

		private string pattern = "";
		
		public PatternRewriter(string pattern, int flags)
		{
			this.options = RegexOptions.None;
			// Bit 2 (Multiline) is read only when bit 1 (Singleline) is clear, so flags 7 gives
			// Singleline plus IgnoreCase.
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
			// CultureInvariant is added for every flag value.
			this.options |= RegexOptions.CultureInvariant;
			this.pattern = pattern;
		}
		
		public MatchSet FindMatches(string input)
		{
			MatchSet result = new MatchSet(input, Regex.Matches(input, this.pattern, this.options));
			return result;
		}

		public static string ReplaceMatches(string input, string pattern, string replacement)
		{
			PatternRewriter rewriter = new PatternRewriter(pattern, 0);
			MatchSet matches = rewriter.FindMatches(input);
			string result;
			// When a() is false, the input is returned unchanged.
			bool flag = !matches.a();
			if (flag)
			{
				result = input;
			}
			else
			{
				result = matches.B(replacement);
			}
			return result;
		}
	}
}
