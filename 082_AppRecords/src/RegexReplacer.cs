/*
 * Holds a regex pattern with options built from bit flags, runs it over input to build a MatchSet,
 * and offers a static Replace that matches with default flags and then hands the replacement to
 * that MatchSet.
 */
using System.Text.RegularExpressions;
using System.Security;

namespace App.Records
{
    sealed internal class RegexReplacer
    {
		RegexOptions options = RegexOptions.None;
		string pattern = "";

	    public RegexReplacer(string pattern) : this(pattern, 0)
        {
        }

        /// <summary>
        /// Bit 1 picks Singleline, else bit 2 picks Multiline, so flags 3 gives only Singleline;
        /// bit 4 adds IgnoreCase, so flags 6 gives Multiline with IgnoreCase.
        /// </summary>
        public RegexReplacer(string pattern, int flags)
        {
            options = RegexOptions.None;
            if ((flags & 1) == 1)
            {
                options |= RegexOptions.Singleline;
            }
            else if ((flags & 2) == 2)
            {
                options |= RegexOptions.Multiline;
            }
            if ((flags & 4) == 4)
            {
                options |= RegexOptions.IgnoreCase;
            }

            // CultureInvariant is added whatever the flags are.
            options |= RegexOptions.CultureInvariant;
            this.pattern = pattern;
        }

        public MatchSet Matches(string input)
        {
            // Each call hands the stored pattern and options to the static Regex.Matches and pairs
            // the result with the input.
            MatchSet matchSet = new MatchSet(input, Regex.Matches(input, pattern, options));
            return matchSet;
        }

        public static string Replace(string input, string pattern, string replacement)
        {
            RegexReplacer replacer = new RegexReplacer(pattern, 0);
            MatchSet matchSet = replacer.Matches(input);
            string result;
            // When K() is false, the input comes back unchanged.
            if (matchSet.K())
            {
                result = matchSet.K(replacement);
            } else
            {
                result = input;
            }

            return result;
        }
    }
}
