/*
 * Wraps a regular expression pattern with options built from integer flags, and runs it over input
 * text to give a MatchSet of the input and its matches.
 */
namespace App.Lookups
{
    using System.Runtime.CompilerServices;
    using System.Text.RegularExpressions;

    internal sealed class RegexPattern
    {
        public RegexPattern(string pattern) : this(pattern, 0)
        {
        }

        private RegexOptions options = RegexOptions.None;
        private string pattern = "";
        /// <summary>
        /// Flag 1 overrides flag 2, so flags 3 gives Singleline only, and flags 5 gives Singleline
        /// plus IgnoreCase.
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
            // Added for every flag value, so case-insensitive matching doesn't depend on the
            // current culture.
            this.options |= RegexOptions.CultureInvariant;
            this.pattern = pattern;
        }

        public MatchSet FindMatches(string input)
        {
            return new MatchSet(input, Regex.Matches(input, this.pattern, this.options));
        }
    }
}
