/*
 * Turns a flag word into regex options and runs the stored pattern over inputs.
 */
using System.Text.RegularExpressions;

namespace App.DateFunctions
{
	internal sealed class PatternFinder
	{
		public PatternFinder(string pattern) : this(pattern, 0)
		{
		}

		private RegexOptions options = RegexOptions.None;

		private string pattern = "";

		public PatternFinder(string pattern, int flags)
		{
			this.options = RegexOptions.None;
			bool flag = (flags & 1) == 1;
			if (flag)
			{
				this.options |= RegexOptions.Singleline;
			}
			else
			{
				// Multiline is checked only when bit 1 is clear, so flags 3 gives Singleline
				// alone.
				bool flag2 = (flags & 2) == 2;
				if (flag2)
				{
					this.options |= RegexOptions.Multiline;
				}
			}
			bool flag3 = (flags & 4) == 4;
			if (flag3)
			{
				this.options |= RegexOptions.IgnoreCase;
			}
			// Added for every flags value, including 0.
			this.options |= RegexOptions.CultureInvariant;
			this.pattern = pattern;
		}

		public PatternMatches FindMatches(string input)
		{
			// The input and its match collection are paired in the result.
			PatternMatches result = new PatternMatches(input, Regex.Matches(input, this.pattern, this.options));
			return result;
		}
	}

}
