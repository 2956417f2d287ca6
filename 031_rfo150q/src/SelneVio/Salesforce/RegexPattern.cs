/*
 * Wraps a pattern with .NET regex options built from an integer flag mask, then runs it over an
 * input to return a RegexResult holding that input and every match.
 */
using System.Text.RegularExpressions;

namespace SelneVio.Salesforce
{
	internal sealed class RegexPattern
	{
		public RegexPattern(string pattern) : this(pattern, 0)
		{
		}

		public RegexPattern(string pattern, int flags)
		{
			this.options = RegexOptions.None;
			// Bit 2 is checked only when bit 1 is clear, so flags 3 gives Singleline without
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
			flag = ((flags & 4) == 4);
			if (flag)
			{
				this.options |= RegexOptions.IgnoreCase;
			}
			this.options |= RegexOptions.CultureInvariant;
			this.pattern = pattern;
		}

		public RegexResult Matches(string input)
		{
			RegexResult result = new RegexResult(input, Regex.Matches(input, this.pattern, this.options));
			return result;
		}

		private RegexOptions options = RegexOptions.None;

		private string pattern = "";
	}
}
