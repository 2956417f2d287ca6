/*
 * Maps integer flags to .NET regex options once, then each Match call runs the stored pattern over
 * its input and wraps the input and matches in a voT.
 */
using System;

namespace rto150q
{
	sealed class RegexMatcher
	{
		public RegexMatcher(string pattern) : this(pattern, 0)
		{
		}

		System.Text.RegularExpressions.RegexOptions options = System.Text.RegularExpressions.RegexOptions.None;
		String pattern = "";
		
		public RegexMatcher(String pattern, int flags)
		{
			options = System.Text.RegularExpressions.RegexOptions.None;
			// Bit 1 wins over bit 2: flags 3 gives Singleline only, never both.
			if((flags & 1) == 1)
				options |= System.Text.RegularExpressions.RegexOptions.Singleline;
			else if((flags & 2) == 2)
				options |= System.Text.RegularExpressions.RegexOptions.Multiline;

			if ((flags & 4) == 4)
				options |= System.Text.RegularExpressions.RegexOptions.IgnoreCase;

			// Set for every flag value.
			options |= System.Text.RegularExpressions.RegexOptions.CultureInvariant;

			this.pattern = pattern;
		}
		
		public voT Match(String input)
		{
			// The pattern is first parsed here, so an invalid pattern throws on the first Match
			// call, not in the constructor.
			var matches = System.Text.RegularExpressions.Regex.Matches(input, this.pattern, options);

			voT result = new voT(
				input,
				matches);

			return result;
		}
	}
}
