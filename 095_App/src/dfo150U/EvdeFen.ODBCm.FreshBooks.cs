/*
 * Compiles an integer flag mask into RegexOptions once, then each Matches call runs the stored
 * pattern over the input and passes the input and all matches to iOp.
 */
using System.Text.RegularExpressions;



namespace dfo150U
{
    internal sealed class RegexPattern
    {
        public RegexPattern(string pattern) : this(pattern, 0)
        {
        }
        private RegexOptions options = RegexOptions.None;
        private string pattern = "";
        public RegexPattern(string pattern, int flags)
        {
            options = RegexOptions.None;
            // Bit 1 wins over bit 2 because of the else-if: flags 3 gives Singleline without
            // Multiline, while bit 4 adds IgnoreCase on its own.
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
            // Added for every flag value, including 0.
            options |= RegexOptions.CultureInvariant;
            this.pattern = pattern;
        }
        public iOp Matches(string input)
        {
            iOp result = new iOp(input, Regex.Matches(input, this.pattern, options));
            return result;
        }
    }
}
