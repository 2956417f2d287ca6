/*
 * Wraps a regex pattern and options taken from a bit-flag integer, then runs it over input strings
 * and hands the matches to MatchSet.
 */
using System.Text.RegularExpressions;

namespace CodeMessages
{
	sealed class PatternReplacer
	{
		public PatternReplacer(string b) : this(b, 0) { }
		private RegexOptions A = RegexOptions.None;
		private string W = "";
		public PatternReplacer(string b, int c)
		{
			A = RegexOptions.None;
			// Bit 1 selects Singleline and makes bit 2 ignored, so c = 3 yields Singleline only.
			bool e = !((c & 1) == 1);
			if (!e) A |= RegexOptions.Singleline;
			else
			{
				e = !((c & 2) == 2);
				if (!e) A |= RegexOptions.Multiline;
			}
			e = !((c & 4) == 4);
			if (!e) A |= RegexOptions.IgnoreCase;
			A |= RegexOptions.CultureInvariant;
			W = b;
		}
		public MatchSet FindMatches(string b)
		{
			var c = new MatchSet(b, Regex.Matches(b, W, A));
			return c;
		}
		public static string ReplaceMatches(string b, string c, string e)
		{
			PatternReplacer f = new PatternReplacer(c, 0);
			var h = f.FindMatches(b);
			string i;
			bool k = h.B();
			// When B() is false, the input string comes back unchanged.
			i = k ? h.P(e) : b;
			return i;
		}
	}
}
