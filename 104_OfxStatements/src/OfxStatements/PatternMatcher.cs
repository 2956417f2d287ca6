/*
 * Turns an integer bit set into RegexOptions for a stored pattern, then runs that pattern over
 * input and wraps the input and its matches in a MatchResult.
 */
using System.Text.RegularExpressions;
using System.Runtime.CompilerServices;

namespace OfxStatements
{
    internal sealed class PatternMatcher
    {
        public PatternMatcher(string pattern) : this(pattern, 0)
        {
        }

        public PatternMatcher(string pattern, int flags)
        {
            this.RegEx = RegexOptions.None;
            bool flag = (flags & 1) == 1;
            checked
            {
                // Bit 1 wins over bit 2: flags 3 gives Singleline only, so Multiline applies only
                // when bit 1 is clear.
                if (flag)
                {
                    this.RegEx |= RegexOptions.Singleline;
                }
                else
                {
                    bool flag2 = (flags & 2) == 2;
                    if (flag2)
                    {
                        this.RegEx |= RegexOptions.Multiline;
                    }
                }
                // Bit 4 adds case-insensitivity regardless of the other bits.
                bool flag3 = (flags & 4) == 4;
                if (flag3)
                {
                    this.RegEx |= RegexOptions.IgnoreCase;
                }
                // Added for every flag value, so case matching ignores the current culture.
                this.RegEx |= RegexOptions.CultureInvariant;
                this.RegExString = pattern;
            }
        }

        public MatchResult Matches(string input)
        {
            MatchResult result = new MatchResult(input, Regex.Matches(input, this.RegExString, this.RegEx));
            return result;
        }

        private RegexOptions RegEx = RegexOptions.None;

        private string RegExString = "";
    }
}
