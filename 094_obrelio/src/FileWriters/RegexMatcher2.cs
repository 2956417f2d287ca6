/*
 * Holds a regex pattern and an option set built from integer flag bits. Find runs the static
 * Regex.Matches over the input and wraps the input and its matches in a MatchSet. ReplaceMatches
 * builds a matcher with no flags, calls Find, and then returns either the input or the result of
 * G.
 */
using Microsoft.VisualBasic;







using System.Windows.Forms;




using System.Data.Common;

using System.Data.SqlClient;





using System.Resources;

using System.Text.RegularExpressions;

using System.ComponentModel.Design;

using System.Security.Permissions;

 

namespace FileWriters

{
	 internal sealed class RegexMatcher2

	{
		private RegexOptions options = RegexOptions.None;
		private string pattern = "";
		
		public RegexMatcher2(string pattern) : this(pattern, 0)
		{
		}
		/// <summary>
		/// Flag bits: 1 adds Singleline, 2 adds Multiline only when bit 1 is clear, and 4 adds
		/// IgnoreCase. CultureInvariant is always added, so flags 3 yield Singleline |
		/// CultureInvariant.
		/// </summary>
		public RegexMatcher2(string pattern, int flags)
		{
			options = RegexOptions.None;
			if ((flags & 1) == 1)
			{
				options |= System.Text.RegularExpressions.RegexOptions.Singleline;
			}
			else
			{
				if ((flags & 2) == 2)
				{
					options |= System.Text.RegularExpressions.RegexOptions.Multiline;
				}
			}
			if ((flags & 4) == 4)
			{
				options |= System.Text.RegularExpressions.RegexOptions.IgnoreCase;
			}
			
			options |= System.Text.RegularExpressions.RegexOptions.CultureInvariant;
			
			this.pattern = pattern;
		}
		
		public MatchSet Find(string input)
		{
			// The pattern is only parsed here, so an invalid pattern throws on Find, not in the
			// constructor.
			MatchSet result = new MatchSet(input, System.Text.RegularExpressions.Regex.Matches(input, pattern, options));
			return result;
		}
		public static string ReplaceMatches(string input, string pattern, string replacement)
		{
			RegexMatcher2 matcher = new RegexMatcher2(pattern, 0);
			MatchSet matches = matcher.Find(input);
			string result;
			// The XOR negates k(), so when k() is false the input is returned unchanged.
			if (matches.k() ^ true)
			{
				result = input;
			}
			else
			{
				result = matches.G(replacement);
			}
			return result;
		}
	}
}
