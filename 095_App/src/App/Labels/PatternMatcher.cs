/*
 * Turns a pattern and a bit-flag number into regex options, then runs the pattern against an input
 * string and wraps all matches with that input in a PatternMatchResult.
 */
namespace App.Labels
{
    internal sealed class PatternMatcher
    {
        private System.Text.RegularExpressions.RegexOptions options = System.Text.RegularExpressions.RegexOptions.None;
        private string pattern = "";
        #region Methods
        public PatternMatcher(string rs) : this(rs, 0)
        {
        }

        public PatternMatcher(string rs, int rn)
        {
            options = System.Text.RegularExpressions.RegexOptions.None;
            // Bit 2 is checked only when bit 1 is clear, so rn = 3 yields Singleline without
            // Multiline.
            if ((rn & 1) == 1)
            {
                options |= System.Text.RegularExpressions.RegexOptions.Singleline;
            }
            else if ((rn & 2) == 2)
            {
                options |= System.Text.RegularExpressions.RegexOptions.Multiline;
            }
            if ((rn & 4) == 4)
            {
                options |= System.Text.RegularExpressions.RegexOptions.IgnoreCase;
            }
            // Added for every flag value, including the default 0.
            options |= System.Text.RegularExpressions.RegexOptions.CultureInvariant;
            pattern = rs;
        }

        public PatternMatchResult FindAll(string mo)
        {
            // The pattern is first parsed here, so an invalid pattern throws at this call rather
            // than in the constructor.
            PatternMatchResult result = new PatternMatchResult(mo, System.Text.RegularExpressions.Regex.Matches(mo, pattern, options));
            return result;
        }
        #endregion
    }
}
