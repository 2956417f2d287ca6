/*
 * Stores a pattern with RegexOptions built from integer flags; Matches wraps the static
 * Regex.Matches result and its input in a MatchSet, which Replace uses with no flags.
 */
using System.Text.RegularExpressions;

namespace App.Buffers
{
	internal sealed class PatternMatcher
	{
		public PatternMatcher(string pattern) : this(pattern, 0)
		{
		}

		public PatternMatcher(string pattern, int flags)
		{
			this.options = RegexOptions.None;
			// Bit 1 selects Singleline, and bit 2 selects Multiline only when bit 1 is clear, so
			// flags 3 yields Singleline alone.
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

		public MatchSet Matches(string input)
		{
			MatchSet matches = new MatchSet(input, Regex.Matches(input, this.pattern, this.options));
			return matches;
		}

		public static string Replace(string input, string pattern, string replacement)
		{
			PatternMatcher matcher = new PatternMatcher(pattern, 0);
			MatchSet matches = matcher.Matches(input);
			string result;
			// When p() is false the input is returned unchanged; otherwise the result of y with
			// the replacement is returned.
			bool flag = !matches.p();
			if (flag)
			{
				result = input;
			}
			else
			{
				result = matches.y(replacement);
			}
			return result;
		}

		private RegexOptions options = RegexOptions.None;

		private string pattern = "";
	}
}
