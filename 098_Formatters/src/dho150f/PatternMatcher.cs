/*
 * Converts a pattern and integer flag bits into regex options, then runs the pattern over input
 * strings and wraps the input together with its matches.
 */
using System.Text.RegularExpressions;

namespace dho150f
{
	internal sealed class PatternMatcher
	{
		private RegexOptions options = RegexOptions.None;
		private string pattern = "";

		public PatternMatcher(string pattern) : this(pattern, 0)
		{
		}

		public PatternMatcher(string pattern, int flags)
		{
			this.options = RegexOptions.None;
			bool flag = (flags & 1) == 1;
			if (flag)
			{
				this.options |= RegexOptions.Singleline;
			}
			else
			{
				// Bit 2 is checked only when bit 1 is clear, so flags 3 gives Singleline without
				// Multiline.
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
			// CultureInvariant is added whatever the flags, even 0.
			this.options |= RegexOptions.CultureInvariant;
			this.pattern = pattern;
		}

		public vPu Execute(string input)
		{
			vPu result = new vPu(input, Regex.Matches(input, this.pattern, this.options));
			return result;
		}
	}
}
