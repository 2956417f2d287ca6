/*
 * Turns a bit mask of flags into regex options once, then matches each input against the stored
 * pattern and passes the input and its match collection to LJg.
 */
using Microsoft.VisualBasic;
using System.Web;
using System.Windows.Forms;

namespace zenbeRia
{
	internal sealed class RegexMatcher
	{
		private System.Text.RegularExpressions.RegexOptions options = System.Text.RegularExpressions.RegexOptions.None;
		private string pattern = "";

		public RegexMatcher(string pattern) : this(pattern, 0)
		{
		}

		public RegexMatcher(string pattern, int flags)
		{
			options = System.Text.RegularExpressions.RegexOptions.None;
			// Bit 1 wins over bit 2. For example, flags 3 gives Singleline only, so Multiline is
			// set only when bit 1 is clear.
			if (((flags & 1) == 1))
			{
				options |= System.Text.RegularExpressions.RegexOptions.Singleline;
			}
			else if (((flags & 2) == 2))
			{
				options |= System.Text.RegularExpressions.RegexOptions.Multiline;
			}
			if (((flags & 4) == 4))
			{
				options |= System.Text.RegularExpressions.RegexOptions.IgnoreCase;
			}
			// CultureInvariant is added whatever the flags are.
			options |= System.Text.RegularExpressions.RegexOptions.CultureInvariant;
			this.pattern = pattern;
		}

		public LJg Match(string input)
		{
			LJg result = new LJg(input, System.Text.RegularExpressions.Regex.Matches(input, this.pattern, options));
			return result;
		}
	}
}
