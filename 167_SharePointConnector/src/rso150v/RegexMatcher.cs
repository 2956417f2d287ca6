/*
 * Turns a pattern and an integer bit mask into .NET RegexOptions, then wraps every match of an
 * input, along with the input, in an hbt.
 */
using System.Text.RegularExpressions;

namespace rso150v
{
	internal sealed class RegexMatcher
	{
		public RegexMatcher(string pattern) : this(pattern, 0)
		{
		}

		private RegexOptions options = RegexOptions.None;

		private string patternText = "";

		public RegexMatcher(string pattern, int flags)
		{
			this.options = RegexOptions.None;
			// Bit 1 takes precedence, so Multiline (bit 2) applies only when bit 1 is clear; flags
			// 3 gives Singleline alone.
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
			// Added whatever the flags are, so IgnoreCase comparisons do not depend on the current
			// culture.
			this.options |= RegexOptions.CultureInvariant;
			this.patternText = pattern;
		}

		public hbt Match(string input)
		{
			hbt result = new hbt(input, Regex.Matches(input, this.patternText, this.options));
			return result;
		}
	}
}
