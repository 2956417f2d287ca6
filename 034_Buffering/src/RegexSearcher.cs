/*
 * Builds regex options from a bit-flag value once, in the constructor, then uses the stored
 * pattern and options to pair each input with all its matches in a MatchResult.
 */
using System.Text.RegularExpressions;

namespace Buffering
{
   sealed class RegexSearcher
   {
        public RegexSearcher(string pattern)
            : this(pattern, 0)
        {
        }

        private RegexOptions options = RegexOptions.None;

        private string pattern = "";

        public RegexSearcher(string pattern, int flags)
        {
            options = RegexOptions.None;
            // Bit 1 selects Singleline and suppresses bit 2, so flags 3 give Singleline without
            // Multiline; bit 4 adds IgnoreCase on its own.
            bool flag = (flags & 1) == 1;
            if (flag)
            {
                options |= RegexOptions.Singleline;
            }
            else
            {
                flag = (flags & 2) == 2;
                if (flag)
                {
                    options |= RegexOptions.Multiline;
                }
            }
            flag = (flags & 4) == 4;
            if (flag)
            {
                options |= RegexOptions.IgnoreCase;
            }
            // Added whatever the flags are.
            options |= RegexOptions.CultureInvariant;

            this.pattern = pattern;
        }

        public MatchResult Matches(string input)
        {
            // Each call runs the static Regex.Matches with the stored pattern and options.
            MatchResult matchResult = new MatchResult(input, Regex.Matches(input, pattern, options));
            return matchResult;
        }

    }
}
