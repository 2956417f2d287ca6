/*
 * Stores a regex pattern with options decoded from integer bits, and matches it against input on
 * request, wrapping the input and its matches in a Qjz.
 */
using System.Data.Common;
using System.Data.SqlTypes;
using System.Xml.Serialization;
using System.Text.RegularExpressions;
namespace dlo220N
{
	internal sealed class Qjd
	{
		public Qjd(string text) : this(text, 0)
		{
		}
		private RegexOptions regexOptions = RegexOptions.None;
		private string pattern = "";
		public Qjd(string text, int options)
		{
			regexOptions = RegexOptions.None;
			// Bit 1 wins over bit 2, so options 3 gives Singleline only.
			if ((options & 1) == 1)
			{
				regexOptions |= RegexOptions.Singleline;
			}
			else
			{
				if ((options & 2) == 2)
				{
					regexOptions |= RegexOptions.Multiline;
				}
			}
			if ((options & 4) == 4)
			{
				regexOptions |= RegexOptions.IgnoreCase;
			}
			regexOptions |= RegexOptions.CultureInvariant;
			this.pattern = text;
		}
		public Qjz Matches(string input)
		{
			// An invalid pattern throws here, not in the constructor.
			Qjz result = new Qjz(input, Regex.Matches(input, this.pattern, regexOptions));
			return result;
		}
	}
}
