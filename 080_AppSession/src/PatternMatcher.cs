/*
 * Wraps .NET Regex behind integer flags: the constructor maps them to RegexOptions, Matches runs
 * the stored pattern, and ReplaceMatches chains both to rewrite a string.
 */
using System.Text.RegularExpressions;
using App.Session;

namespace App.Session
{
	internal sealed class PatternMatcher
	{
		public PatternMatcher(string pattern) : this(pattern, 0)
		{
		}

		public PatternMatcher(string pattern, int flags)
		{
			RegexOptions regexOptions = RegexOptions.None;
			// Flags 3 gives only Singleline, as bit 2 counts only when bit 1 is clear.
			if ((flags & 1) == 1)
			{
				regexOptions |= RegexOptions.Singleline;
			}
			else if ((flags & 2) == 2)
			{
				regexOptions |= RegexOptions.Multiline;
			}
			if ((flags & 4) == 4)
			{
				regexOptions |= RegexOptions.IgnoreCase;
			}
			// Set for every flag value.
			regexOptions |= RegexOptions.CultureInvariant;
			this.options = regexOptions;
			this.pattern = pattern;
		}

		public MatchSet2 Matches(string input)
		{
			return new MatchSet2(input, Regex.Matches(input, this.pattern, this.options));
		}

		public static string ReplaceMatches(string input, string pattern, string replacement)
		{
			PatternMatcher matcher = new PatternMatcher(pattern, 0);
			MatchSet2 matchSet = matcher.Matches(input);
			string result;
			// No match returns the input unchanged, skipping ReplaceAll.
			if (!matchSet.HasMatches())
			{
				result = input;
			}
			else
			{
				result = matchSet.ReplaceAll(replacement);
			}
			return result;
		}

		private RegexOptions options = RegexOptions.None;
		private string pattern = "";
	}
}
