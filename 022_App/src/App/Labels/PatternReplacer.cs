/*
 * Builds regex options from integer flag bits, runs Regex.Matches with them and wraps the matches
 * with the input in a RegexMatchSet; the static Replace always uses flags 0.
 */
using System.Text.RegularExpressions;

namespace App.Labels
{
	internal sealed class PatternReplacer
	{
		public PatternReplacer(string pattern) : this(pattern, 0)
		{
		}
		private RegexOptions options = RegexOptions.None;

		private string pattern = "";
		public PatternReplacer(string pattern, int flags)
		{
			options = RegexOptions.None;
			// Bit 1 selects Singleline and wins over bit 2, so flags 3 gives Singleline only,
			// while flags 6 gives Multiline plus IgnoreCase.
			if ((flags & 1) == 1)
			{
				options |= RegexOptions.Singleline;
			}
			else if ((flags & 2) == 2)
			{
				options |= RegexOptions.Multiline;
			}

			if ((flags & 4) == 4)
			{
				options |= RegexOptions.IgnoreCase;
			}

			// CultureInvariant is added for every flags value, including 0.
			options |= RegexOptions.CultureInvariant;
			this.pattern = pattern;
		}

		public RegexMatchSet Matches(string input)
		{
			RegexMatchSet matchSet = new RegexMatchSet(input, Regex.Matches(input, pattern, options));
			return matchSet;
		}

		public static string Replace(string input, string pattern, string replacement)
		{
			PatternReplacer replacer = new PatternReplacer(pattern, 0);
			RegexMatchSet matchSet = replacer.Matches(input);
			string result;
			if (!matchSet.a())
			{
				result = input;
			}
			else
			{
				result = matchSet.Q(replacement);
			}

			return result;
		}
	}
}
