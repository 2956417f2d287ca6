/*
 * Stores a regex pattern and options built from flag bits, then runs it over input strings,
 * pairing each input with its match collection in a MatchResult.
 */
namespace App.Files
{
	internal sealed class PatternMatcher
	{

		public PatternMatcher(string pattern) : this(pattern, 0)
		{
		}

		System.Text.RegularExpressions.RegexOptions options = System.Text.RegularExpressions.RegexOptions.None;
		string regexPattern = "";

		public PatternMatcher(string pattern, int flags)
		{
			options = System.Text.RegularExpressions.RegexOptions.None;

			// Bit 1 wins over bit 2: flags 3 yields Singleline only.
			if ((flags & 1) == 1)
			{
				options |= System.Text.RegularExpressions.RegexOptions.Singleline;
			}
			else if ((flags & 2) == 2)
			{
				options |= System.Text.RegularExpressions.RegexOptions.Multiline;
			}

			if ((flags & 4) == 4)
			{
				options |= System.Text.RegularExpressions.RegexOptions.IgnoreCase;
			}

			options |= System.Text.RegularExpressions.RegexOptions.CultureInvariant;
			regexPattern = pattern;
		}

		public MatchResult FindMatches(string input)
		{
			// An invalid pattern throws here, not in the constructor, which only stores it.
			MatchResult result = new MatchResult(input, System.Text.RegularExpressions.Regex.Matches(input, regexPattern, options));
			return result;
		}
	}
}
