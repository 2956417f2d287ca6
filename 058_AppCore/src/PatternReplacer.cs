/*
 * Builds regex options from integer bit flags, runs the stored pattern over an input to produce a
 * MatchSet, and offers a static helper that matches with no flags and builds the replaced string
 * from that set.
 */
using System.Text.RegularExpressions;


namespace App.Core
{
	sealed class PatternReplacer
	{
		// Methods
		public PatternReplacer(string pattern) : this(pattern, 0)
		{
		}
		
		private RegexOptions options = RegexOptions.None;
		private string regexPattern = "";
		public PatternReplacer(string pattern, int flags)
		{
            options = RegexOptions.None;
            // Bit 1 takes precedence: flags 3 yields Singleline without Multiline, since bit 2 is
            // only checked when bit 1 is clear.
            bool isSet = ((flags & 1) == 1);
			if (isSet) {
				options |= RegexOptions.Singleline;
			} else {
				isSet = ((flags & 2) == 2);
				if (isSet) {
					options |= RegexOptions.Multiline;
				}
			}
			
			isSet = ((flags & 4) == 4);
			if (isSet) {
				options |= RegexOptions.IgnoreCase;
			}
			
			options |= RegexOptions.CultureInvariant;
			regexPattern = pattern;
		}
		
		public MatchSet Match(string input)
		{
			MatchSet matches = new MatchSet(input, System.Text.RegularExpressions.Regex.Matches(input, regexPattern, options));
			return matches;
		}
		
		public static string Replace(string input, string pattern, string replacement)
		{
			PatternReplacer replacer = new PatternReplacer(pattern, 0);
			MatchSet matches = replacer.Match(input);
			string result;
			bool hasMatches = matches.K();
			// When K() is false, the input is returned as is.
			if (!hasMatches) {
				result = input;
			} else {
				result = matches.o(replacement);
			}
			return result;
		}
	}
}
