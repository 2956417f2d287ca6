/*
 * Keeps a pattern and options built from bit flags, and runs a culture-invariant search with them
 * on each Search call.
 */
using System.Text.RegularExpressions;

namespace DataAccess
{
    internal sealed class RegexMatcher
    {
        public RegexMatcher(string pattern)
            : this(pattern, 0)
        {
        }

        private RegexOptions options = RegexOptions.None;
        private string pattern = "";

        public RegexMatcher(string pattern, int flags)
        {
            this.options = RegexOptions.None;
            // Bit 1 selects Singleline and takes precedence: bit 2 adds Multiline only when bit 1
            // is clear, so flags 3 gives Singleline alone.
            bool isSet = ((flags & 1) == 1);
            if (isSet)
            {
                this.options |= RegexOptions.Singleline;
            }
            else
            {
                isSet = ((flags & 2) == 2);
                if (isSet)
                {
                    this.options |= RegexOptions.Multiline;
                }
            }
            // Bit 4 adds IgnoreCase independently; flags 6 gives Multiline plus IgnoreCase.
            isSet = ((flags & 4) == 4);
            if (isSet)
            {
                this.options |= RegexOptions.IgnoreCase;
            }
            this.options |= RegexOptions.CultureInvariant;
            this.pattern = pattern;
        }

        public MatchSet Search(string input)
        {
            // The pattern is parsed here, so an invalid pattern throws on the first search.
            MatchSet result = new MatchSet(input, Regex.Matches(input, this.pattern, this.options));
            return result;
        }
    }
}
