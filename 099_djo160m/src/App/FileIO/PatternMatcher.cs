/*
 * Turns flag bits into regex options and runs the stored pattern over an input, returning every
 * match together with that input as a PatternMatchSet.
 */
using System.Text.RegularExpressions;

namespace App.FileIO
{
    internal sealed class PatternMatcher
    {
        /// <summary>
        /// With flags 0 the only option set is CultureInvariant.
        /// </summary>
        public PatternMatcher(string pattern) :
            this(pattern, 0)
        {
        }

        private RegexOptions options = RegexOptions.None;
        private string pattern = "";

        public PatternMatcher(string pattern, int flags)
        {
            options = RegexOptions.None;
            // Bit 1 wins over bit 2, so flags 7 gives Singleline, IgnoreCase and CultureInvariant,
            // but not Multiline.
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
            options |= RegexOptions.CultureInvariant;
            this.pattern = pattern;
        }

        /// <summary>
        /// An invalid pattern throws here, not in the constructor, because the pattern is only
        /// parsed when matching.
        /// </summary>
        public PatternMatchSet MatchAll(string input)
        {
            var result = new PatternMatchSet(
                input,
                Regex.Matches(input, pattern, options)
            );

            return result;
        }
    }
}
