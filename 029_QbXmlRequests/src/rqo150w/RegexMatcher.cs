/*
 * Turns a pattern and integer flag bits into regex options once, then matches each input against
 * that stored pattern and wraps the input with its match collection in a Dwp.
 */
using System.Text.RegularExpressions;

namespace rqo150w
{
    internal sealed class RegexMatcher
    {
        private RegexOptions options = RegexOptions.None;
        private string pattern = "";

        public RegexMatcher(string pattern) : this(pattern, 0) { }
        public RegexMatcher(string pattern, int flags)
        {
            options = RegexOptions.None;
            // Bit 1 wins over bit 2, so Multiline is added only when bit 1 is clear; flags 3
            // yields Singleline alone.
            if ((flags & 1) == 1) { options |= RegexOptions.Singleline; }
            else if ((flags & 2) == 2) { options |= RegexOptions.Multiline; }
            if ((flags & 4) == 4) { options |= RegexOptions.IgnoreCase; }
            // Added for every flag value, so case-insensitive matching from bit 4 does not depend
            // on the current culture.
            options |= RegexOptions.CultureInvariant;
            this.pattern = pattern;
        }

        public Dwp Matches(string input)
        {
            Dwp result = new Dwp(input, Regex.Matches(input, pattern, options));
            return result;
        }
    }
}
