/*
 * Turns an integer flag mask into regex options and runs the stored pattern against input,
 * wrapping the matches and the input in a RegexMatchSet.
 */
using System.Text.RegularExpressions;


namespace App.Querying {

	internal sealed class PatternMatcher
	{
		private RegexOptions options = RegexOptions.None;

		private string pattern = "";

		public PatternMatcher(string pattern) : this(pattern, 0)
		{
		}

		public PatternMatcher(string pattern, int flags)
		{
			options = RegexOptions.None;
			// Bit 1 takes precedence over bit 2, so flags 3 yields Singleline without Multiline;
			// bit 4 adds IgnoreCase independently.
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
			options |= RegexOptions.CultureInvariant;
			this.pattern = pattern;
		}

		public RegexMatchSet Match(string input)
		{
			return new RegexMatchSet(input, Regex.Matches(input, pattern, options));
		}
	}
}
