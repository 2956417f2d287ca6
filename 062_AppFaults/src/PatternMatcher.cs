/*
 * Wraps .NET regular expressions: a pattern and bit flags become RegexOptions at construction, and
 * Match runs the pattern over an input, passing every match to MatchResults. Replace builds a
 * matcher with no flags and returns the input unchanged unless results.p() is true, in which case
 * it returns results.y(replacement).
 */
namespace App.Faults
{
    using System.Text.RegularExpressions;

    internal sealed class PatternMatcher
    {
        private RegexOptions options;
        private string pattern;

        public PatternMatcher(string pattern) : this(pattern, 0)
        {
        }

        public PatternMatcher(string pattern, int flags)
        {
            this.options = RegexOptions.None;
            // Bit 1 wins over bit 2, so flags 3 gives Singleline only, while flags 6 gives
            // Multiline and IgnoreCase.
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
            // Added for every flag value.
            this.options |= RegexOptions.CultureInvariant;
            this.pattern = pattern;
        }

        public static string Replace(string input, string pattern, string replacement)
        {
            PatternMatcher matcher = new PatternMatcher(pattern, 0);
            MatchResults results = matcher.Match(input);
            string str;
            if (!results.p())
            {
                str = input;
            }
            else
            {
                str = results.y(replacement);
            }
            return str;
        }

        public MatchResults Match(string input)
        {
            MatchResults results = new MatchResults(input, Regex.Matches(input, this.pattern, this.options));
            return results;
        }
    }
}
