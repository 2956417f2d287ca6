/*
 * Turns an integer bit-flag set into regex options, keeps a pattern, and runs that pattern against
 * input strings, handing back the matches paired with their input.
 */
using System.Text.RegularExpressions;

namespace ExcelOnline.Settings
{
    internal sealed class PatternSearcher
    {
        public PatternSearcher(string pattern) : this(pattern, 0)
        {
        }

        private RegexOptions options = RegexOptions.None;
        private string pattern = "";

        public PatternSearcher(string pattern, int flags)
        {
            this.options = RegexOptions.None;
            bool isSet = (flags & 1) == 1;
            // Bit 1 takes priority over bit 2; for example, flags 3 gives Singleline without
            // Multiline.
            if (isSet)
            {
                this.options |= RegexOptions.Singleline;
            }
            else
            {
                isSet = (flags & 2) == 2;
                if (isSet)
                {
                    this.options |= RegexOptions.Multiline;
                }
            }
            isSet = ((flags & 4) == 4);
            if (isSet)
            {
                this.options |= RegexOptions.IgnoreCase;
            }
            // Added for every flags value, so IgnoreCase comparisons do not depend on the current
            // culture.
            this.options |= RegexOptions.CultureInvariant;
            this.pattern = pattern;
        }

        public PatternMatches FindMatches(string input)
        {
            // The pattern is parsed on each call, so an invalid pattern throws here, not in the
            // constructor.
            PatternMatches patternMatches = new PatternMatches(input, System.Text.RegularExpressions.Regex.Matches(input, this.pattern, this.options));
            return patternMatches;
        }
    }
}
