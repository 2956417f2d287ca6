/*
 * Converts a pattern and integer flag bits into .NET regex options, then runs that pattern over
 * input strings and returns the matches along with the input.
 */
using System.Text.RegularExpressions;

namespace DbBatchProcessing
{
    sealed class RegexPattern
    {
        private RegexOptions options = RegexOptions.None;
        private string pattern = "";

        public RegexPattern(string pattern)
            : this(pattern, 0)
        {
        }

        /// <summary>
        /// Bit 1 selects Singleline and otherwise bit 2 selects Multiline, so flags 7 gives
        /// Singleline, IgnoreCase and CultureInvariant.
        /// </summary>
        public RegexPattern(string pattern, int flags)
        {
            this.options = RegexOptions.None;
            if ((flags & 1) == 1)
            {
                this.options |= RegexOptions.Singleline;
            }
            else if ((flags & 2) == 2)
            {
                this.options |= RegexOptions.Multiline;
            }
            if ((flags & 4) == 4)
            {
                this.options |= RegexOptions.IgnoreCase;
            }
            // CultureInvariant is added whatever the flags, so IgnoreCase does not depend on the
            // current culture.
            this.options |= RegexOptions.CultureInvariant;
            this.pattern = pattern;
        }

        public RegexMatches Search(string input)
        {
            RegexMatches matches = new RegexMatches(input, Regex.Matches(input, this.pattern, this.options));
            return matches;
        }
    }
}
