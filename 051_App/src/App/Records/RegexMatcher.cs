/*
 * Turns an integer bit-flag set into .NET RegexOptions, then runs the stored pattern over each
 * input and wraps the input and its matches in a MatchSet.
 */
using System.Text.RegularExpressions;


namespace App.Records
{
	internal sealed class RegexMatcher
	{
		public RegexMatcher(string pattern)
			: this(pattern, 0)
		{
		}

		private RegexOptions options = RegexOptions.None;

		private string pattern = "";

		public RegexMatcher(string pattern, int flags)
		{
			options = RegexOptions.None;
			bool isSet = (flags & 1) == 1;
			if(isSet)
			{
				options |= RegexOptions.Singleline;
			}
			else
			{
				// Bit 2 is checked only when bit 1 is clear, so flags 3 give Singleline alone,
				// never Multiline.
				isSet = (flags & 2) == 2;
				if(isSet)
				{
					options |= RegexOptions.Multiline;
				}
			}
			// Bit 4 adds IgnoreCase on its own, whatever bits 1 and 2 hold.
			isSet = (flags & 4) == 4;
			if(isSet)
			{
				options |= RegexOptions.IgnoreCase;
			}
			
			// CultureInvariant is always added.
			options |= RegexOptions.CultureInvariant;
			this.pattern = pattern;
		}

		public MatchSet Match(string input)
		{
			MatchSet matchSet = new MatchSet(input, Regex.Matches(input, pattern, options));
			return matchSet;
		}


	}
}
