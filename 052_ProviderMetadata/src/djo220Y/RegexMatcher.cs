/*
 * Converts bit flags to regex options, then matches the stored pattern against input and pairs the
 * input with its matches in an OZj.
 */
using System.Text.RegularExpressions;

namespace djo220Y
{
    internal sealed class RegexMatcher
    {
        public RegexMatcher(string pattern) : this(pattern, 0) {
        }
        RegexOptions options = RegexOptions.None;
        string pattern = "";
        public RegexMatcher(string pattern, int flags)
        {
            options = RegexOptions.None;
            // Bit 1 takes precedence, so flags 3 gives Singleline only.
            if ((flags & 1) == 1) { options |= RegexOptions.Singleline; }
            else if ((flags & 2) == 2) { options |= RegexOptions.Multiline; }
            // Bit 4 adds IgnoreCase independently, and CultureInvariant applies for any flags.
            if ((flags & 4) == 4) { options |= RegexOptions.IgnoreCase; }
            options |= RegexOptions.CultureInvariant;
            this.pattern = pattern;
        }
        public OZj Matches(string input)
        {
            // The options are fixed at construction.
            OZj r = new OZj(input, Regex.Matches(input, this.pattern, this.options));
            return r;
        }
    }
}
