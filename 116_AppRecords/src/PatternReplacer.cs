/*
 * Compiles nothing up front; it stores a pattern with options decoded from an integer flag set,
 * runs Regex.Matches on each input to build a MatchSet, and a static helper applies a replacement
 * through that set when H reports true, else returns the input unchanged.
 */
using System.Text.RegularExpressions;

namespace App.Records
{
    internal sealed class PatternReplacer
    {
		public PatternReplacer(string str) : this(str, 0)
        {}

    	System.Text.RegularExpressions.RegexOptions wrapper=System.Text.RegularExpressions.RegexOptions.None;
        string regexvariable="";

        public PatternReplacer(string str, int wrapper)
        {
	        this.wrapper=System.Text.RegularExpressions.RegexOptions.None;

	        // Bit 1 wins over bit 2: flags 3 yield Singleline only, because the else-if skips
	        // Multiline.
	        if ((wrapper & 1) == 1)
		        this.wrapper |= System.Text.RegularExpressions.RegexOptions.Singleline;
	        else if ((wrapper & 2) == 2)
		        this.wrapper |= System.Text.RegularExpressions.RegexOptions.Multiline;
        	// Bit 4 is checked independently, so flags 6 yield Multiline plus IgnoreCase.
        	if ((wrapper & 4) == 4)
		        this.wrapper |= System.Text.RegularExpressions.RegexOptions.IgnoreCase;

	        // Added for every flag value, keeping case-insensitive matching independent of the
	        // current culture.
	        this.wrapper |= System.Text.RegularExpressions.RegexOptions.CultureInvariant;
	        regexvariable = str;
        }

        public MatchSet FindMatches(string str)
        {
            MatchSet matchSet=new MatchSet(str, System.Text.RegularExpressions.Regex.Matches(str, regexvariable, wrapper));
            return matchSet;
        }

        public static string Replace(string str, string pattern, string replacement)
        {
        	// Flags 0 leave CultureInvariant as the only option.
        	PatternReplacer en=new PatternReplacer(pattern, 0);
        	MatchSet matches=en.FindMatches(str);
        	if (matches.H())
		        return matches.V(replacement);
	        else
        		return str;
        }
    }
}
