/*
 * Turns an integer bitmask into regex options, keeps the pattern, and wraps every match in an
 * input string as a WSZ; Replace uses flags 0 and returns the input unchanged when Y is false,
 * else M's result.
 */
using System.Text.RegularExpressions;

namespace rro150C
{
    internal sealed class RegexHelper
    {
        public RegexHelper(string pattern) : this(pattern, 0)
        {
        }

        RegexOptions options = RegexOptions.None;
        string pattern = "";
        public RegexHelper(string pattern, int flags)
        {
            options = RegexOptions.None;
            // Bit 1 selects Singleline, and then bit 2 is never checked, so Multiline applies only
            // without bit 1: flags 3 gives Singleline, and flags 6 gives Multiline plus
            // IgnoreCase.
            bool isSet = (flags & 1) == 1;
            if (isSet)
            {
                options |= RegexOptions.Singleline;
            }
            else
            {
                isSet = (flags & 2) == 2;
                if (isSet)
                {
                    options |= RegexOptions.Multiline;
                }
            }
            isSet = (flags & 4) == 4;
            if (isSet)
            {
                options |= RegexOptions.IgnoreCase;
            }
            options |= RegexOptions.CultureInvariant;
            this.pattern = pattern;
        }

        public WSZ Match(string input)
        {
            // The pattern is first parsed here, so an invalid pattern throws on this call, not in
            // the constructor.
            WSZ result = new WSZ(input, Regex.Matches(input, this.pattern, options));
            return result;
        }

        public static string Replace(string input, string pattern, string replacement)
        {
            RegexHelper helper = new RegexHelper(pattern, 0);
            WSZ matches = helper.Match(input);
            string output;
            bool noMatch = !matches.Y();
            if (noMatch)
            {
                output = input;
            }
            else
            {
                output = matches.M(replacement);
            }
            return output;
        }
    }
}
