/*
 * Keeps a pattern with options built from an int of bit flags; Y runs Regex.Matches on an input
 * and wraps the result in a RegexMatcher.
 */
using System.Text.RegularExpressions;

namespace rxo200P
{
	internal sealed class RegexPattern
	{
		public RegexPattern(string expression)
			: this(expression, 0)
		{
		}

		private RegexOptions options = RegexOptions.None;

		private string pattern = "";

		public RegexPattern(string expression, int flags)
		{
			options = RegexOptions.None;
			// Bit 1 adds Singleline and skips the bit 2 check, so flags 3 give Singleline alone;
			// bit 4 adds IgnoreCase, and CultureInvariant is added in every case.
			bool flag = 1 == (flags & 1);
			if (flag)
			{
				options |= RegexOptions.Singleline;
			}
			else
			{
				flag = 2 == (flags & 2);
				if (flag)
				{
					options |= RegexOptions.Multiline;
				}
			}
			flag = 4 == (flags & 4);
			if (flag)
			{
				options |= RegexOptions.IgnoreCase;
			}
			options |= RegexOptions.CultureInvariant;
			pattern = expression;
		}

		public RegexMatcher Y(string input)
		{
			return new RegexMatcher(input, Regex.Matches(input, pattern, options));
		}
	}
}
