/*
 * Wraps a regex pattern and options built from an integer bit mask, then runs it over an input and
 * returns the matches together with that input.
 */
using System.Text.RegularExpressions;

namespace App.Records
{
	internal sealed class RegexPattern
	{
		public RegexPattern(string pattern) : this(pattern, 0)
		{
		}

		private RegexOptions options = RegexOptions.None;

		private string pattern = "";

		public RegexPattern(string pattern, int flags)
		{
			options = RegexOptions.None;
			// Bit 1 takes precedence over bit 2, so flags 3 gives Singleline without Multiline.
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
			// Added for every mask, so IgnoreCase matching does not depend on the current culture.
			options |= RegexOptions.CultureInvariant;
			this.pattern = pattern;
		}

		public RegexMatchSet Matches(string input)
		{
			RegexMatchSet matchSet = new RegexMatchSet(input, Regex.Matches(input, this.pattern, this.options));
			return matchSet;
		}
	}
}
