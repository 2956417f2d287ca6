/*
 * Turns an integer bit mask into regex options for a stored pattern, then returns all matches in a
 * given input, wrapped with that input in an XbO.
 */
using System.Text.RegularExpressions;

namespace alteRex
{
    sealed class RegexSearcher
    {
        public RegexSearcher(string pattern)
            : this(pattern, 0)
        {
        }
        RegexOptions options = RegexOptions.None;
        string pattern = "";

        public RegexSearcher(string pattern, int flags)
        {
            this.options = RegexOptions.None;

            // Bit 1 selects Singleline, and bit 2 (Multiline) is then never checked, so flags 3
            // yields Singleline only.
            var isSet = ((flags & 1) == 1);
            if (isSet)
            {
                this.options |= RegexOptions.Singleline;
            }
            else
            {
                isSet = ((flags & 2) == 2);
                if (isSet)
                {
                    this.options |= RegexOptions.Multiline;
                }
            }

            isSet = ((flags & 4) == 4);
            if (isSet)
            {
                this.options |= RegexOptions.IgnoreCase;
            }

            // CultureInvariant is added whatever the flags are, so flags 0 still gives this
            // option.
            this.options |= RegexOptions.CultureInvariant;

            this.pattern = pattern;
        }

        // Methods

        public XbO FindMatches(string input)
        {

            XbO result = new XbO(input, Regex.Matches(input, this.pattern, this.options));

            return result;
        }
    }
}
