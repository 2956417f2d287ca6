/*
 * Turns an integer flag mask into regex options for a stored pattern, then pairs an input string
 * with all of its matches in an SFg.
 */
using System.Text.RegularExpressions;

namespace dyo150f
{
    sealed class PatternMatcher
    {
        private RegexOptions options = RegexOptions.None;
        private string pattern = "";

        public PatternMatcher(string pattern) : this(pattern, 0) { }


        public PatternMatcher(string pattern, int flags)
        {
            options = RegexOptions.None;

            // Bit 1 wins over bit 2: flags 3 gives Singleline without Multiline.
            if ((flags & 1) == 1) { options |= RegexOptions.Singleline; }
            else if ((flags & 2) == 2) { options |= RegexOptions.Multiline; }
            if ((flags & 4) == 4) { options |= RegexOptions.IgnoreCase; }
            // Added for every flag value, including 0.
            options |= RegexOptions.CultureInvariant;

            this.pattern = pattern;
        }


        public SFg Matches(string input)
        {
            // The pattern is passed to the static Regex.Matches on each call.
            SFg result = new SFg(input, Regex.Matches(input, pattern, options));
            return result;
        }
    }
}
