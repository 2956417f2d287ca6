/*
 * Wraps a pattern string with regex options built from an integer bit mask, and collects all its
 * matches in any given input.
 */
using System.Text.RegularExpressions;

namespace dbo150d
{
	internal sealed class RegexPattern
	{
		public RegexPattern(string pattern) : this(pattern, 0)
		{
		}

		public RegexPattern(string pattern, int options)
		{
			this.regexOptions = RegexOptions.None;
			// Bit 1 selects Singleline, and bit 2 selects Multiline only when bit 1 is clear, so
			// options 3 yields Singleline alone.
			bool flag = (options & 1) == 1;
			if (flag)
			{
				this.regexOptions |= RegexOptions.Singleline;
			}
			else
			{
				flag = ((options & 2) == 2);
				if (flag)
				{
					this.regexOptions |= RegexOptions.Multiline;
				}
			}
			flag = ((options & 4) == 4);
			if (flag)
			{
				this.regexOptions |= RegexOptions.IgnoreCase;
			}
			this.regexOptions |= RegexOptions.CultureInvariant;
			this.pattern = pattern;
		}

		public tFv Match(string input)
		{
			// Each call hands the stored pattern and options to the static Regex.Matches.
			tFv result = new tFv(input, Regex.Matches(input, this.pattern, this.regexOptions));
			return result;
		}

		private RegexOptions regexOptions = RegexOptions.None;

		private string pattern = "";
	}
}
