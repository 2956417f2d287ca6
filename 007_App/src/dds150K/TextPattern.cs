/*
 * Stores a pattern string and regex options decoded from integer flags, then runs a
 * culture-invariant regex search over the given input on each Match call and wraps the results
 * with that input.
 */
namespace dds150K
{
    internal sealed class TextPattern
    {
        public TextPattern(string pattern) : this(pattern, 0)
        {
        }
        private System.Text.RegularExpressions.RegexOptions options = System.Text.RegularExpressions.RegexOptions.None;
        private string patternText = "";

        public TextPattern(string pattern, int flags)
        {
            options = System.Text.RegularExpressions.RegexOptions.None;
            // Bit 1 selects Singleline; bit 2 adds Multiline only when bit 1 is clear, so flags 3
            // give Singleline alone while flags 6 give Multiline and IgnoreCase.
            bool notSet = !((flags & 1) == 1);
            if (!notSet)
            {
                options |= System.Text.RegularExpressions.RegexOptions.Singleline;
            }
            else
            {
                notSet = !((flags & 2) == 2);
                if (!notSet)
                {
                    options |= System.Text.RegularExpressions.RegexOptions.Multiline;
                }
            }
            notSet = !((flags & 4) == 4);
            if (!notSet)
            {
                options |= System.Text.RegularExpressions.RegexOptions.IgnoreCase;
            }
            options |= System.Text.RegularExpressions.RegexOptions.CultureInvariant;
            patternText = pattern;
        }
        public TextPatternMatches Match(string input)
        {
            // The pattern is only parsed here, so an invalid pattern throws on Match, not in the
            // constructor.
            TextPatternMatches result = new TextPatternMatches(input, System.Text.RegularExpressions.Regex.Matches(input, patternText, options));
            return result;
        }
    }
}
