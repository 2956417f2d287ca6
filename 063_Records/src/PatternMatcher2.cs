/*
 * Runs a regex pattern over input text with options built from bit flags, and wraps the input and
 * its matches in a RegexMatchSet. The static helper builds a matcher with flags 0 and returns
 * either the input or a result taken from that set.
 */
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using System.Drawing.Drawing2D;
using System.Security.Permissions;

namespace Records
{
	internal sealed class PatternMatcher2
	{
		// Methods
		public PatternMatcher2(string pattern) : this(pattern, 0)
		{
		}
		private RegexOptions options = RegexOptions.None;
		private string regexPattern = "";
		public PatternMatcher2(string pattern, int flags)
		{
			options = RegexOptions.None;
			// Bit 2 is only checked when bit 1 is clear, so flags 3 gives Singleline alone and
			// flags 6 gives Multiline with IgnoreCase.
			bool notSet = !((flags & 1) == 1);

			if (!notSet)
			{
				options |= RegexOptions.Singleline;
			}
			else
			{
				notSet = !((flags & 2) == 2);

				if (!notSet)
				{
					options |= RegexOptions.Multiline;
				}
			}

			notSet = !((flags & 4) == 4);

			if (!notSet)
			{
				options |= RegexOptions.IgnoreCase;
			}

			// Every flags value gets CultureInvariant, including 0.
			options |= RegexOptions.CultureInvariant;
			regexPattern = pattern;

		}
		public RegexMatchSet GetMatches(string input)
		{
			RegexMatchSet matches = new RegexMatchSet(input, Regex.Matches(input, regexPattern, options));

			return matches;
		}

		public static string ReplaceIfMatch(string input, string pattern, string replacement)
		{
			PatternMatcher2 matcher = new PatternMatcher2(pattern, 0);
			RegexMatchSet matches = matcher.GetMatches(input);
			string result;
			bool hasMatches = matches.S();

			// When S() returns false, the input is returned unchanged.
			if (!hasMatches)
			{
				result = input;
			}
			else
			{
				result = matches.l(replacement);
			}
	
			return result;
		}

	}
}
