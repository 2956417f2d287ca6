/*
 * Turns a pattern and bit flags into regex options, then finds every match of that pattern in an
 * input string and wraps the input and its matches in an lNw.
 */
using System.Text.RegularExpressions;

namespace dho150Y
{
	internal sealed class RegexMatcher
	{
		public RegexMatcher(string pattern) : this(pattern, 0)
		{
		}

		public RegexMatcher(string pattern, int flags)
		{
			this.options = RegexOptions.None;
			// Bit 1 takes precedence over bit 2, so flags 3 gives Singleline without Multiline.
			bool flag = (flags & 1) == 1;
			if (flag)
			{
				this.options |= RegexOptions.Singleline;
			}
			else
			{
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
			// Always added, whatever the flags, so IgnoreCase matching does not depend on the
			// current culture.
			this.options |= RegexOptions.CultureInvariant;
			this.pattern = pattern;
		}

		public lNw Match(string input)
		{
			lNw result = new lNw(input, Regex.Matches(input, this.pattern, this.options));
			return result;
		}

		private RegexOptions options = RegexOptions.None;

		private string pattern = "";
	}
}
