/*
 * Turns a pattern and option bits into .NET regex options, then matches the pattern against an
 * input and passes the input and its matches to oJJ.
 */
namespace lanmeTia
{
	sealed class oJw
	{
		public oJw(string pattern) : this(pattern, 0)
		{
		}
		System.Text.RegularExpressions.RegexOptions options = System.Text.RegularExpressions.RegexOptions.None;
		string regexPattern = "";
		public oJw(string pattern, int flags)
		{
			options = System.Text.RegularExpressions.RegexOptions.None;
			// Bit 1 selects Singleline, and bit 2 adds Multiline only when bit 1 is clear, so
			// flags 3 yields Singleline alone.
			bool flagMissing = !((flags & 1) == 1);
			if (!flagMissing)
			{
				options |= System.Text.RegularExpressions.RegexOptions.Singleline;
			}
			else
			{
				flagMissing = !((flags & 2) == 2);
				if (!flagMissing)
				{
					options |= System.Text.RegularExpressions.RegexOptions.Multiline;
				}
			}
			// Bit 4 adds IgnoreCase on its own, so flags 7 yields Singleline, IgnoreCase and
			// CultureInvariant.
			flagMissing = !((flags & 4) == 4);
			if (!flagMissing)
			{
				options |= System.Text.RegularExpressions.RegexOptions.IgnoreCase;
			}
			options |= System.Text.RegularExpressions.RegexOptions.CultureInvariant;
			regexPattern = pattern;
		}
		public oJJ S(string input)
		{
			oJJ result = new oJJ(input, System.Text.RegularExpressions.Regex.Matches(input, regexPattern, options));
			return result;
		}
	}
}
