/*
 * Stores a regex pattern with options built from bit flags, then matches it against input and
 * passes the input and every match to a new Lrt.
 */
using System.Text.RegularExpressions;

namespace bs160q
{
	sealed class Lrg
	{
		public Lrg(string pattern) : this(pattern, 0)
		{
		}

		private RegexOptions options = RegexOptions.None;

		private string pattern = "";

		public Lrg(string pattern, int flags)
		{
			this.options = RegexOptions.None;
			// Bit 1 takes precedence over bit 2, so flags 3 gives Singleline without Multiline.
			// Bit 4 adds IgnoreCase independently, and CultureInvariant is always added.
			if ((flags & 1) == 1)
			{
				this.options |= RegexOptions.Singleline;
			}
			else if ((flags & 2) == 2)
			{
				this.options |= RegexOptions.Multiline;
			}
			if ((flags & 4) == 4)
			{
				this.options |= RegexOptions.IgnoreCase;
			}
			this.options |= RegexOptions.CultureInvariant;
			this.pattern = pattern;
		}

		public Lrt N(string input)
		{
			Lrt result = new Lrt(input, Regex.Matches(input, this.pattern, this.options));
			return result;
		}
	}
}
