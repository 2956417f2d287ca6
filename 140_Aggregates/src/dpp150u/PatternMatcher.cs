/*
 * Stores a regex pattern with options built from a flag bitmask, then matches input strings and
 * passes the input and all matches to an MYZ.
 */
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace dpp150u
{
	sealed class PatternMatcher
	{
		public PatternMatcher(string pattern) : this(pattern, 0)
		{
		}
		RegexOptions options = RegexOptions.None;
		string storedPattern = "";
		public PatternMatcher(string pattern, int flags)
		{
			options = RegexOptions.None;
			// Bit 1 selects Singleline and overrides bit 2, so flags 3 gives Singleline only and
			// flags 6 gives Multiline with IgnoreCase.
			bool flagSet = (flags & 1) == 1;
			if (flagSet)
			{
				options |= RegexOptions.Singleline;
			}
			else
			{
				flagSet = (flags & 2) == 2;
				if (flagSet)
				{
					options |= RegexOptions.Multiline;
				}
			}
			flagSet = (flags & 4) == 4;
			if (flagSet)
			{
				options |= RegexOptions.IgnoreCase;
			}
            options |= RegexOptions.CultureInvariant;
			storedPattern = pattern;
		}
		public MYZ Matches(string input)
		{
			// An invalid pattern throws here, not in the constructor, which only stores it.
			MYZ result = new MYZ(input, Regex.Matches(input, storedPattern, options));
			return result;
		}
	}
}
