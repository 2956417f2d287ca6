/*
 * Stores a pattern with options chosen from flag bits, then matches it against input and passes
 * the input and all its matches to a new Szb.
 */
using System;

namespace rvp220Y
{
    internal sealed class RegexPattern
    {
        private System.Text.RegularExpressions.RegexOptions options =
                System.Text.RegularExpressions.RegexOptions.None;
        private string pattern = "";

        public RegexPattern(String pattern, int flags)
        {
            options = System.Text.RegularExpressions.RegexOptions.None;
            // Bit 1 takes precedence over bit 2, so flags 3 gives Singleline only.
            if ((flags & 1) == 1)
            {
                options |= System.Text.RegularExpressions.RegexOptions.Singleline;
            }
            else if ((flags & 2) == 2)
            {
                options |= System.Text.RegularExpressions.RegexOptions.Multiline;
            }
            if ((flags & 4) == 4)
            {
                options |= System.Text.RegularExpressions.RegexOptions.IgnoreCase;
            }
            // Added whatever the flags, so IgnoreCase comparisons do not depend on the current
            // culture.
            options |= System.Text.RegularExpressions.RegexOptions.CultureInvariant;
            this.pattern = pattern;
        }

        /// <summary>
        /// Flags 0 turns on neither Singleline, Multiline nor IgnoreCase.
        /// </summary>
        public RegexPattern(String pattern)
                : this(pattern, 0)
        {
        }

        public Szb Match(String input)
        {
            // The static Regex.Matches parses the pattern on each call, using the Regex class's
            // internal cache.
            Szb result = new Szb(input,
                    System.Text.RegularExpressions.Regex.Matches(input, this.pattern, options));
            return result;
        }
    }
}
