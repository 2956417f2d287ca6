/*
 * Turns an integer flag mask into regex options at construction, then applies them with the stored
 * pattern on each FindMatches call.
 */
using System.Text.RegularExpressions;

namespace Configuration
{
    internal sealed class PatternMatcher
    {
        public PatternMatcher(string patt) : this(patt, 0) { }

        private RegexOptions _options = RegexOptions.None;

        private string _pattern = "";

        public PatternMatcher(string patt, int opts)
        {
            _options = RegexOptions.None;

            // Bit 1 takes precedence over bit 2, so opts 7 yields Singleline plus IgnoreCase but
            // not Multiline.
            if ((opts & 1) == 1)
            {
                _options |= RegexOptions.Singleline;
            }
            else if ((opts & 2) == 2)
            {
                _options |= RegexOptions.Multiline;
            }

            if ((opts & 4) == 4)
            {
                _options |= RegexOptions.IgnoreCase;
            }

            // Added regardless of opts, so IgnoreCase comparisons never depend on the current
            // culture.
            _options |= RegexOptions.CultureInvariant;

            this._pattern = patt;
        }

        public MatchSet FindMatches(string v)
        {
            var r = new MatchSet(v, Regex.Matches(v, this._pattern, _options));
            return r;
        }
    }
}
