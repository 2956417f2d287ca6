/*
 * Holds a regex pattern and integer option flags, then runs the pattern on input text and returns
 * every match together with that text in a PatternMatchResult.
 */
#region Using Directives

using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Web;
using Microsoft.VisualBasic;

#endregion

namespace FlatFileAddin
{
    sealed class PatternMatcher
    {
        public PatternMatcher (string pattern) : this(pattern, 0)
        {
        }

        RegexOptions options = RegexOptions.None;

        string pattern = "";

        public PatternMatcher (string pattern, int flags)
        {
            options = RegexOptions.None;
            // Bit 1 takes precedence over bit 2: flags 3 yields Singleline only, and flags 7
            // yields Singleline plus IgnoreCase.
            if ((flags & 1) == 1)
                options |= RegexOptions.Singleline;
            else if ((flags & 2) == 2)
                options |= RegexOptions.Multiline;
            if ((flags & 4) == 4)
                options |= RegexOptions.IgnoreCase;
            options |= RegexOptions.CultureInvariant;
            this.pattern = pattern;
        }

        public PatternMatchResult Matches (string input)
        {
            // The pattern is only parsed here, so an invalid pattern throws when matching rather
            // than when constructed.
            MatchCollection matches = Regex.Matches(input, pattern, options);
            PatternMatchResult result = new PatternMatchResult(input, matches);
            return result;
        }
    }
}
