/*
 * Turns an integer bit mask into regex options once, at construction, then runs the stored pattern
 * against each input and wraps the input and its matches in a MatchResult.
 */
using System.Web;

namespace App.Files
{
    internal sealed class PatternMatcher
    {
        private System.Text.RegularExpressions.RegexOptions options = System.Text.RegularExpressions.RegexOptions.None;
        private string pattern = "";

        public PatternMatcher(string pattern) : this(pattern, 0)
        {
        }

        public PatternMatcher(string pattern, int flags)
        {
            this.options = System.Text.RegularExpressions.RegexOptions.None;
            bool flag = (flags & 1) == 1;
            // Bit 1 wins over bit 2: bit 2 is only checked when bit 1 is clear, so flags 3 gives
            // Singleline without Multiline.
            if (flag)
            {
                this.options |= System.Text.RegularExpressions.RegexOptions.Singleline;
            }
            else
            {
                flag = ((flags & 2) == 2);
                if (flag)
                {
                    this.options |= System.Text.RegularExpressions.RegexOptions.Multiline;
                }
            }
            flag = ((flags & 4) == 4);
            if (flag)
            {
                this.options |= System.Text.RegularExpressions.RegexOptions.IgnoreCase;
            }
            // CultureInvariant is added whatever the flags are, so flags 0 still gives this
            // option.
            this.options |= System.Text.RegularExpressions.RegexOptions.CultureInvariant;
            this.pattern = pattern;
        }

        public MatchResult FindMatches(string input)
        {
            // The constructor never checks the pattern, so an invalid pattern throws here, on each
            // call.
            MatchResult result = new MatchResult(input, System.Text.RegularExpressions.Regex.Matches(input, this.pattern, this.options));
            return result;
        }
    }
}
