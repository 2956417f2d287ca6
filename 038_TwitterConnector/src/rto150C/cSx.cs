/*
 * Holds a regex pattern with options built from bit flags, and matches it against input strings,
 * returning the matches paired with their input in a cSc.
 */
using System.Text.RegularExpressions;

namespace rto150C
{
	sealed class cSx	// regular expression
	{
		public cSx(string pattern) : this(pattern, 0)
		{

		}
		System.Text.RegularExpressions.RegexOptions options = System.Text.RegularExpressions.RegexOptions.None;
		string pattern = "";
		public cSx(string pattern, int flags)
		{
			options = System.Text.RegularExpressions.RegexOptions.None;
			// Bit 1 sets Singleline and bit 2 Multiline only when bit 1 is clear, so flags 7 gives
			// Singleline, IgnoreCase and CultureInvariant.
			if ((flags & 1) == 1)
			{
				options |= System.Text.RegularExpressions.RegexOptions.Singleline;
			}
			else
			{
				if ((flags & 2) == 2)
				{
					options |= System.Text.RegularExpressions.RegexOptions.Multiline;
				}
			}
			if ((flags & 4) == 4)
			{
				options |= System.Text.RegularExpressions.RegexOptions.IgnoreCase;
			}
			options |= System.Text.RegularExpressions.RegexOptions.CultureInvariant;
			this.pattern = pattern;
		}

		public cSc A(string input)
		{
			// Each call uses the static Regex.Matches.
			System.Text.RegularExpressions.MatchCollection mc = System.Text.RegularExpressions.Regex.Matches(input, pattern, options);
			cSc sc = new cSc(input, mc);
			return sc;
			
		}
	}
}
