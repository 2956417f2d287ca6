using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.VisualBasic;

namespace dko150S
{
	// fanatical compatibility with the .NET Framework's Regex implementation
	internal sealed class DotNetRegex
	{
		internal static byte[] Bytes;

		public DotNetRegex(string pattern)
		: this(pattern, 0)
		{
		}

		RegexOptions options = RegexOptions.None;
		string regexPattern = "";

		public DotNetRegex(string pattern, int flags)
		{
			// get options requested
			options = RegexOptions.None;
			// Bit 1 wins over bit 2: when both are set, only Singleline applies.
			if ((flags & 1) == 1)
			{
				options |= RegexOptions.Singleline; // single line means to treat LF line delimiters as normal chars
			}
			else if ((flags & 2) == 2)
			{
				options |= RegexOptions.Multiline; // multiline means ^ $ match each line, not just start/end of string.
			}
			if ((flags & 4) == 4)
			{
				options |= RegexOptions.IgnoreCase;
			}
			// Always added, so case-insensitive matching ignores the current culture.
			options |= RegexOptions.CultureInvariant;
			regexPattern = pattern;
		}

		
		public OAm Matches(string input)
		{
			// An invalid pattern is only parsed here, so it throws on this call rather than in the
			// constructor.
			OAm match = new OAm(input, Regex.Matches(input, regexPattern, options));
			return match;
		}
	}
} // namespace
