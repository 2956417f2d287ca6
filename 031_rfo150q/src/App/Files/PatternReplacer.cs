/*
 * Holds a regex pattern and options built from flag bits, then runs the pattern over an input
 * string and wraps the matches with that input in a MatchSet. The static helper builds a replacer
 * with flags 0 and returns either the input or the MatchSet's result for the replacement.
 */
using System.Text.RegularExpressions;

namespace App.Files
{
    internal sealed class PatternReplacer
    {
        public PatternReplacer(string pattern) : this(pattern, 0) 
        { 
        }

        private RegexOptions options = RegexOptions.None;
        private string pattern = "";
        public PatternReplacer(string pattern, int flags)
        {
            options = System.Text.RegularExpressions.RegexOptions.None;
            // Bit 1 takes precedence over bit 2, so flags 3 gives Singleline without Multiline.
            if ((flags & 1) == 1) { options |= System.Text.RegularExpressions.RegexOptions.Singleline; } else if ((flags & 2) == 2) { options |= System.Text.RegularExpressions.RegexOptions.Multiline; }
            if ((flags & 4) == 4) { options |= RegexOptions.IgnoreCase; }
            // CultureInvariant is added for every flag value, including 0.
            options |= RegexOptions.CultureInvariant;
            this.pattern = pattern;
        }

        public MatchSet Matches(string input)
        {
            MatchSet matchSet = new MatchSet(input, Regex.Matches(input, this.pattern, this.options));
            return matchSet;
        }
        public static string ReplaceMatches(string input, string pattern, string replacement)
        {
            PatternReplacer replacer = new PatternReplacer(pattern, 0);
            MatchSet matchSet = replacer.Matches(input);
            string result;
            // When Q() is false, the input string is returned unchanged.
            if (!matchSet.Q())
            {
                result = input;
            }
            else
            {
                result = matchSet.c(replacement);
            }

            return result;
        }
    }
}
