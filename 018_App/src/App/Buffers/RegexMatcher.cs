/*
 * Maps a small bit-flag integer onto RegexOptions once, then runs the stored pattern over each
 * input and wraps the matches with that input in a MatchResults.
 */
using System.Text.RegularExpressions;

namespace App.Buffers
{
	internal sealed class RegexMatcher
	{
		private string pattern = "";

		private RegexOptions options = RegexOptions.None;

		public RegexMatcher(string pattern)
			: this(pattern, 0)
		{
		}

		public RegexMatcher(string pattern, int flags)
		{
			options = RegexOptions.None;
			// Bit 1 takes priority over bit 2, so flags 3 yields Singleline alone and never
			// Multiline.
			if ((flags & 1) == 1)
			{
				options |= RegexOptions.Singleline;
			}
			else if ((flags & 2) == 2)
			{
				options |= RegexOptions.Multiline;
			}
			if ((flags & 4) == 4)
			{
				options |= RegexOptions.IgnoreCase;
			}
			// Added whatever flags are passed, so case-insensitive matching does not depend on the
			// current culture.
			options |= RegexOptions.CultureInvariant;
			this.pattern = pattern;
		}

		public MatchResults FindMatches(string input)
		{
			return new MatchResults(input, Regex.Matches(input, pattern, options));
		}
	}
}
