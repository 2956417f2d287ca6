/*
 * Holds a regex pattern with options decoded from an integer bit mask, and runs it against input,
 * handing the input and its matches to kua.
 */
using System.Text.RegularExpressions;

namespace dno150b
{
    internal sealed class RegexPattern
    {
        public RegexPattern(string pattern) : this(pattern, 0)
        {
        }

        private RegexOptions regexOptions = RegexOptions.None;
        private string regexPattern = "";

        public RegexPattern(string pattern, int options)
        {
            regexOptions = RegexOptions.None;
            // Bit 1 picks Singleline and wins over bit 2: Multiline is checked only when bit 1 is
            // clear, so options 3 yields Singleline alone.
            if ((options & 1) == 1)
            {
                regexOptions |= RegexOptions.Singleline;
            }
            else if ((options & 2) == 2)
            {
                regexOptions |= RegexOptions.Multiline;
            }
            if ((options & 4) == 4)
            {
                regexOptions |= RegexOptions.IgnoreCase;
            }
            regexOptions |= RegexOptions.CultureInvariant;
            regexPattern = pattern;
        }

        public kua Matches(string input)
        {
            kua match = new kua(input, Regex.Matches(input, regexPattern, regexOptions));
            return match;
        }
    }
}
