/*
 * Converts a pattern's bit flags into .NET regex options once at construction; each Match call
 * then runs the pattern over the input and passes the input and all matches to nGB.
 */
using System.Text.RegularExpressions;

namespace ck150M
{
	internal sealed class RegexMatcher
	{
		public RegexMatcher(string pattern)
			: this(pattern, 0)
		{
		}

		public RegexMatcher(string pattern, int flags)
		{
			options = RegexOptions.None;
			// Bit 1 takes precedence over bit 2, so flags 3 sets only Singleline, while flags 6
			// gives Multiline plus IgnoreCase.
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

		public nGB Match(string input)
		{
			nGB result = new nGB(input, Regex.Matches(input, pattern, options));
			return result;
		}

		private RegexOptions options = RegexOptions.None;

		private string pattern = "";
	}
}
