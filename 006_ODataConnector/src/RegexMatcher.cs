/*
 * Wraps .NET regex matching behind an integer flag set. The constructor turns Options bits into
 * RegexOptions and stores the pattern; Match runs the pattern over a text and wraps the results in
 * a MatchSet, which the static Replace then uses.
 */
using System.Text.RegularExpressions;

namespace ODataConnector
{
    internal sealed class RegexMatcher
    {
        public RegexMatcher(string text) : this(text, 0) { }

        private RegexOptions options = RegexOptions.None;       
        private string pattern = "";
        
        public RegexMatcher(string pattern, int curoptions)
        {
            options = RegexOptions.None;

            // When both the SingleLine and MultiLine bits are set, only Singleline is applied.
            if ((curoptions & (int)Options.SingleLine) == (int)Options.SingleLine)
            {
                options |= RegexOptions.Singleline;
            }
            else if ((curoptions & (int)Options.MultiLine) == (int)Options.MultiLine)
            {
                options |= RegexOptions.Multiline;
            }
            if ((curoptions & (int)Options.IgnoreCase) == (int)Options.IgnoreCase)
            {
                options |= RegexOptions.IgnoreCase;
            }

            // Always added, so IgnoreCase matching does not depend on the current culture.
            options |= RegexOptions.CultureInvariant;
            this.pattern = pattern;
        }
        
        public MatchSet Match(string text)
        {
            // No Regex instance is kept; each call hands the stored pattern and options to the
            // static Regex.Matches.
            MatchSet matchSet = new MatchSet(text, Regex.Matches(text, pattern, options));
            return matchSet;
        }
        
        public static string Replace(string input, string pat, string repl)
        {
            var matcher = new RegexMatcher(pat, (int)Options.None);
            var matches = matcher.Match(input);
            // When y() is false, the input string itself is returned rather than a rebuilt one.
            if (matches.y())
            {
                return matches.C(repl);
            }
            else
            {
                return input;
            }
        }
    }
}
