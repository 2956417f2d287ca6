/*
 * Turns flag bits into RegexOptions once, then finds every match of the stored pattern in a given
 * input and returns the matches with that input as an ESk.
 */
using System.Web;

using System.ComponentModel.Design;
using System.Text.RegularExpressions;

namespace cw160Y
{
    internal sealed class RegexMatcher
    {
        public RegexMatcher(string pattern)
            : this(pattern, 0)
        {
        }
        private RegexOptions options = RegexOptions.None;
		private string pattern = "";
		public RegexMatcher(string pattern, int flags)
		{
			this.options = RegexOptions.None;
			// Bit 1 takes precedence: flags 3 gives Singleline alone, because bit 2 is checked
			// only when bit 1 is clear.
			bool flag = (flags & 1) == 1;
			if (flag)
			{
				this.options |= RegexOptions.Singleline;
			}
			else
			{
				flag = (flags & 2) == 2;
				if (flag)
				{
					this.options |= RegexOptions.Multiline;
				}
			}
			flag = (flags & 4) == 4;
			if (flag)
			{
				this.options |= RegexOptions.IgnoreCase;
			}
			this.options |= RegexOptions.CultureInvariant;
			this.pattern = pattern;
		}
        public ESk Matches(string input)
          {
				ESk result = new ESk(input, Regex.Matches(input, this.pattern, this.options));
          return result;
          }
 	}
}
