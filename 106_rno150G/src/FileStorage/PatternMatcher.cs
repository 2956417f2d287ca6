/*
 * Stores a regex pattern with options built from integer flag bits, then matches input strings
 * against it and wraps every match in a MatchResult.
 */
using System.Text.RegularExpressions;
namespace FileStorage
{
	internal sealed class PatternMatcher
	{
		public PatternMatcher(string pattern) : this(pattern, 0)
		{
		}
		private RegexOptions regexOptions = RegexOptions.None;
		private string regexPattern = "";
		public PatternMatcher(string pattern, int flags)
		{
			regexOptions = RegexOptions.None;
			// Bit 1 takes priority over bit 2, so flags 3 gives Singleline without Multiline.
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
			regexOptions |= RegexOptions.CultureInvariant;
			regexPattern = pattern;
		}
		public MatchResult Match(string input)
		{
			MatchResult result = new MatchResult(input, Regex.Matches(input, regexPattern, regexOptions));
			return result;
		}
	}
}
