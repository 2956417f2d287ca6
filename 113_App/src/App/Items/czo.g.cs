using System.Text.RegularExpressions;
namespace App.Items
{
	///<summary>
	///Regular expression matching and replacement.
	///</summary>
	sealed class PatternReplacer
	{
		#pragma warning disable 1591
		///<summary>
		///Constructor.
		///</summary>
		public PatternReplacer(string patt) : this(patt, 0) {
		}

		private RegexOptions options = RegexOptions.None;
		private string pattern = "";

		public PatternReplacer(string patt, int opt) {
			options = RegexOptions.None;
			if((opt & 1) == 1) {
			  options |= RegexOptions.Singleline;
			}
			else if((opt & 2) == 2) {
			  options |= RegexOptions.Multiline;
			}
			if((opt & 4) == 4) {
			  options |= RegexOptions.IgnoreCase;
			}
			options |= RegexOptions.CultureInvariant;
			pattern = patt;
		}

		public RegexMatchResult Match(string s) {
			RegexMatchResult m = new RegexMatchResult(s, Regex.Matches(s, pattern, options));
			return m;
		}

		public static string Replace(string s, string patt, string rep) {
			PatternReplacer m = new PatternReplacer(patt, 0);
			RegexMatchResult g = m.Match(s);
			string ret;
			if(!g.k()) {
			  ret = s;
			}
			else {
			  ret = g.l(rep);
			}
			return ret;
		}
		#pragma warning restore 1591
	}
}
