/*
 * Wraps a regex pattern with options built from an integer bit mask, runs it over input text, and
 * hands the input and its matches to a MatchResult.
 */
using System.Text.RegularExpressions;

namespace App.Lookups
{
	internal sealed class PatternMatcher
	{
		public PatternMatcher(string pattern) : this(pattern, 0)
		{
		}

		public PatternMatcher(string pattern, int flags)
		{
			this.options = RegexOptions.None;
			// Bit 1 selects Singleline, and bit 2 counts only when bit 1 is clear, so flags 3 give
			// Singleline alone.
			if ((flags & 1) == 1)
			{
				this.options |= RegexOptions.Singleline;
			}
			else if ((flags & 2) == 2)
			{
				this.options |= RegexOptions.Multiline;
			}
			if ((flags & 4) == 4)
			{
				this.options |= RegexOptions.IgnoreCase;
			}
			// CultureInvariant is added whatever the flags.
			this.options |= RegexOptions.CultureInvariant;
			this.pattern = pattern;
		}

		public MatchResult Matches(string input)
		{
			MatchResult result = new MatchResult(input, Regex.Matches(input, this.pattern, this.options));
			return result;
		}

		public static string ReplaceOnMatch(string input, string pattern, string replacement)
		{
			// Flags 0 leave case-sensitive matching with CultureInvariant only.
			PatternMatcher matcher = new PatternMatcher(pattern, 0);
			MatchResult matchResult = matcher.Matches(input);
			string result;
			if (!matchResult.t())
			{
				result = input;
			}
			else
			{
				result = matchResult.V(replacement);
			}
			return result;
		}

		private RegexOptions options = RegexOptions.None;

		private string pattern = "";
	}
}
