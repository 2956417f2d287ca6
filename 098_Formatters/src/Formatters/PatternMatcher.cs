/*
 * Builds regex options from an integer bit mask and matches the stored pattern against input,
 * returning a MatchResult or, statically, a replaced string.
 */
namespace Formatters
{
	internal sealed class PatternMatcher
	{
		public PatternMatcher(string pattern) : this(pattern, 0) { }

		public PatternMatcher(string pattern, int flags)
		{

			options = System.Text.RegularExpressions.RegexOptions.None;
			// Bit 1 selects Singleline, and bit 2 adds Multiline only when bit 1 is clear, so
			// flags 3 gives Singleline alone.
			var c = ((flags & 1) == 1);
			if (c)
			{
				options |= System.Text.RegularExpressions.RegexOptions.Singleline;
			}
			else
			{
				{
					c = ((flags & 2) == 2);
					if (c)
					{
						options |= System.Text.RegularExpressions.RegexOptions.Multiline;
					}
				}
			}

			{
				c = ((flags & 4) == 4);
				if (c)
				{
					options |= System.Text.RegularExpressions.RegexOptions.IgnoreCase;
				}
			}

			// Applied for every flags value.
			options |= System.Text.RegularExpressions.RegexOptions.CultureInvariant;
			this.pattern = pattern;
		}

		System.Text.RegularExpressions.RegexOptions options = System.Text.RegularExpressions.RegexOptions.None;

		string pattern = "";

		public MatchResult FindMatches(string input)
		{
			// The pattern is handed to Regex.Matches on every call.
			var result =
				new MatchResult(input, System.Text.RegularExpressions.Regex.Matches(input, pattern, options));
			return result;
		}

		public static string ReplaceMatches(string input, string pattern, string replacement)
		{
			// Flags 0 leaves only CultureInvariant.
			var matcher = new PatternMatcher(pattern, 0);
			MatchResult matches = matcher.FindMatches(input);
			string output;
            bool found = matches.L();
			// When L() is false, the input is returned unchanged.
			if (!found)
			{
				output = input;

			}
			else
			{
				output = matches.s(replacement);
			}
			return output;
		}
	}
}
