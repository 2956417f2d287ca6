/*
 * Maps integer flag bits to .NET RegexOptions in the constructor; FindMatches runs Regex.Matches
 * with them and wraps the result in a MatchSet, and the static Replace reuses that path with flags
 * 0.
 */
using System.Text.RegularExpressions;

namespace ODataConnector
{
	internal sealed class RegexMatcher
	{
		public RegexMatcher(string pattern) : this(pattern, 0) {}

		private RegexOptions options = RegexOptions.None;

		private string pattern = "";

		public RegexMatcher(string pattern, int flags)
		{
			this.options = RegexOptions.None;
			// Bit 1 wins over bit 2, so flags 3 gives Singleline only and never Multiline.
			bool flag = (flags & 1) == 1;
			if (flag)
			{
				this.options |= RegexOptions.Singleline;
			}
			else
			{
				flag = ((flags & 2) == 2);
				if (flag)
				{
					this.options |= RegexOptions.Multiline;
				}
			}
			flag = ((flags & 4) == 4);
			if (flag)
			{
				this.options |= RegexOptions.IgnoreCase;
			}
			this.options |= RegexOptions.CultureInvariant;
			this.pattern = pattern;
		}

		public MatchSet FindMatches(string input)
		{
			MatchSet matches = new MatchSet(input, Regex.Matches(input, this.pattern, this.options));
			return matches;
		}

		public static string Replace(string input, string pattern, string replacement)
		{
			RegexMatcher matcher = new RegexMatcher(pattern, 0);
			MatchSet matchSet = matcher.FindMatches(input);
			// When Y() is false, input comes back unchanged; otherwise P(replacement) builds the
			// result.
			bool flag = !matchSet.Y();
			return flag ? input : matchSet.P(replacement);
		}
	}
}
