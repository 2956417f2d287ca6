/*
 * Holds a pattern string together with regex options built from an integer bit mask, and on demand
 * runs it against an input, handing the input and the match collection to a yfM.
 */
using System.Security.Principal;
using System.Text.RegularExpressions;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO.IsolatedStorage;
using System.Data.Common;
using System.Resources;
using System.Management;


namespace dpp150E {
	sealed class RegexPattern {
		public RegexPattern(string pattern)
			: this(pattern, 0) {
		}

		System.Text.RegularExpressions.RegexOptions options =
			  System.Text.RegularExpressions.RegexOptions.None;
		string patternText = "";
		public RegexPattern(string pattern, int flags) {
			options = System.Text.RegularExpressions.RegexOptions.None;
			// Bit 1 takes precedence over bit 2, so flags 3 yields Singleline without Multiline.
			if ((flags & 1) == 1) {
				options |= System.Text.RegularExpressions.RegexOptions.Singleline;
			} else if ((flags & 2) == 2) {
				options |= System.Text.RegularExpressions.RegexOptions.Multiline;
			}
			if ((flags & 4) == 4) {
				options |= System.Text.RegularExpressions.RegexOptions.IgnoreCase;
			}
			// CultureInvariant is always added, so flags 0 still gives CultureInvariant alone.
			options |= System.Text.RegularExpressions.RegexOptions.CultureInvariant;
			patternText = pattern;
		}

		public yfM Matches(string input) {
			yfM result = new yfM(input,
				 System.Text.RegularExpressions.Regex.Matches(input, patternText, options)
				 );
			return result;
		}
	}

}
