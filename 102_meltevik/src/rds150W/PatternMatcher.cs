/*
 * Turns integer flag bits into .NET regex options and passes each input, with all its matches for
 * the stored pattern, to sDu.
 */
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;

namespace rds150W
{
	internal sealed class PatternMatcher
	{
		public PatternMatcher(string pattern) : this(pattern, 0)
		{
		}

		public PatternMatcher(string pattern, int flags)
		{
			this.options = RegexOptions.None;
			// Bit 2 is read only when bit 1 is clear, so flags 3 gives Singleline without
			// Multiline.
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
			// Bit 4 adds IgnoreCase independently of the first two bits.
			flag = ((flags & 4) == 4);
			if (flag)
			{
				this.options |= RegexOptions.IgnoreCase;
			}
			this.options |= RegexOptions.CultureInvariant;
			this.pattern = pattern;
		}

		public sDu Match(string input)
		{
			sDu result = new sDu(input, Regex.Matches(input, this.pattern, this.options));
			return result;
		}

		private RegexOptions options = RegexOptions.None;

		private string pattern = "";
	}
}
