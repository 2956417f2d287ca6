/*
 * Stores a pattern with options decoded from flag bits, then runs it against each input and wraps
 * the results in a MatchSet.
 */
using System.Text.RegularExpressions;

namespace App.FileWriting
{
    sealed class RegexMatcher
    {
        RegexOptions options = RegexOptions.None;

        string pattern = "";

        public RegexMatcher(string pattern) : this(pattern, 0)
        {
        }

        public RegexMatcher(string pattern, int flags)
        {      // Sets up the regular expression options and pattern.
            options = RegexOptions.None;
            // Bit 1 (Singleline) beats bit 2 (Multiline), so flags 3 yield only Singleline; bit 4
            // adds IgnoreCase to either.
            if ((flags & 1) == 1)
                options |= RegexOptions.Singleline;
            else if ((flags & 2) == 2)
                options |= RegexOptions.Multiline;
            if ((flags & 4) == 4)
                options |= RegexOptions.IgnoreCase;
            options |= RegexOptions.CultureInvariant;
            this.pattern = pattern;
        }


        public MatchSet FindMatches(string input)
        {
            // An invalid pattern throws here on the first call, not in the constructor.
            return (new MatchSet(input, Regex.Matches(input, pattern, options)));
        }

    }

}
