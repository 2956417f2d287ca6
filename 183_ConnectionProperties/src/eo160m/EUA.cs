/*
 * Turns a regex pattern and option bits into RegexOptions, then g runs that pattern over an input
 * and passes the input and its match collection to EUp.
 */
using System.Text.RegularExpressions;

namespace eo160m
{
    internal sealed class EUA
    {
        public EUA(string pattern) : this(pattern,0) { }

        private RegexOptions options = RegexOptions.None;

        private string regexPattern = "";

        public EUA(string pattern, int flags)
        {
            options = RegexOptions.None;
            // Bit 2 (Multiline) is checked only when bit 1 is clear, so flags 3 yield Singleline
            // alone.
            var flagSet = (flags & 1) == 1;
            if (flagSet)
            {
                options |= RegexOptions.Singleline;
            }
            else
            {
                flagSet = (flags & 2) == 2;
                if (flagSet)
                {
                    options |= RegexOptions.Multiline;
                }
            }
            flagSet = (flags & 4) == 4;
            if (flagSet)
            {
                options |= RegexOptions.IgnoreCase;
            }
            options |= RegexOptions.CultureInvariant;
            regexPattern = pattern;
        }

        public EUp g(string input)
        {
            // The pattern is parsed here, so an invalid pattern throws only when g runs.
            var eup = new EUp(input,Regex.Matches(input,regexPattern, options));
            return eup;
        }
    }
}
