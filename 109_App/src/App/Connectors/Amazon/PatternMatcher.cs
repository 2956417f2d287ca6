/*
 * Turns a pattern string and integer flag bits into RegexOptions once, in the constructor. Each
 * Match call then runs the stored pattern over the input and wraps the input and all matches in a
 * MatchResults.
 */
using Microsoft.VisualBasic;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Web;
using System.Security.Permissions;
using System.Text.RegularExpressions;
using System.Management;
using System.Security;
using System.Security.Principal;
using System.Runtime.Versioning;

namespace App.Connectors.Amazon
{
	internal sealed class PatternMatcher
	{
		public PatternMatcher(string pattern): this(pattern, 0)
		{
		}
		private RegexOptions options = RegexOptions.None;
		private string pattern = "";
		public PatternMatcher(string pattern, int flags)
		{
			this.options = RegexOptions.None;
			bool singleLine = (flags & 1) == 1;
			if (singleLine)
			{
				this.options |= RegexOptions.Singleline;
			}
			else
			{
				// Bit 2 is only checked when bit 1 is clear, so flags 3 gives Singleline without
				// Multiline.
				bool multiLine = (flags & 2) == 2;
				if (multiLine)
				{
					this.options |= RegexOptions.Multiline;
				}
			}
			bool ignoreCase = (flags & 4) == 4;
			if (ignoreCase)
			{
				this.options |= RegexOptions.IgnoreCase;
			}
			// Always added, so IgnoreCase ignores the current culture.
			this.options |= RegexOptions.CultureInvariant;
			this.pattern = pattern;
		}
		public MatchResults Match(string input)
		{
			// An invalid pattern throws ArgumentException here, not in the constructor.
			MatchResults result = new MatchResults(input, Regex.Matches(input, this.pattern, this.options));
			return result;
		}
	}
}
