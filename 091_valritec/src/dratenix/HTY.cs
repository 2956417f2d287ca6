/*
 * Holds a regex pattern and options built from flag bits, then matches input strings, passing each
 * input with its MatchCollection to a new HTM.
 */
using System.Text.RegularExpressions;

namespace dratenix {
	internal sealed  class HTY {

		public HTY(string Regexpression) : this(Regexpression, 0) {
		}

		RegexOptions options = RegexOptions.None;
		string pattern = "";

		public HTY(string Regexpression, int Options) {
			options = RegexOptions.None;
			
			// Bit 1 takes precedence over bit 2, so Options 7 yields Singleline, IgnoreCase and
			// CultureInvariant, but not Multiline.
			if ((Options & 1) == 1) {
				options |= RegexOptions.Singleline;
			} else if ((Options & 2) == 2) {
				options |= RegexOptions.Multiline;
			}
			if ((Options & 4) == 4) {
				options |= RegexOptions.IgnoreCase;
			}

			options |= RegexOptions.CultureInvariant;
			
			pattern = Regexpression;
		}		

		public HTM o(string input) {
			HTM result = new HTM(input, Regex.Matches(input, pattern, options));
			return result;
		}
	}
}
