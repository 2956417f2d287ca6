/*
 * Holds a regex pattern with options built from integer flag bits, then matches it against input
 * strings and hands sJO the input and every match found.
 */
using System.Text.RegularExpressions;
namespace pelnoFen
{
    internal sealed class RegexPattern
    {
        public RegexPattern(string pattern) : this(pattern, 0) { }
        private RegexOptions options = RegexOptions.None;
        private string patternText = "";
        public RegexPattern(string pattern, int flags)
        {
            options = RegexOptions.None;
            // Bit 1 gives Singleline, and bit 2 is checked only when bit 1 is clear, so flags 3
            // yields Singleline alone while flags 6 yields Multiline with IgnoreCase.
            bool flagNotSet = !((flags & 1) == 1);
            if (!flagNotSet)
            {
                options |= RegexOptions.Singleline;
            }
            else {
                flagNotSet = !((flags & 2) == 2);
                if (!flagNotSet)
                {
                    options |= RegexOptions.Multiline;
                }
            }
            flagNotSet = !((flags & 4) == 4);
            if (!flagNotSet)
            {
                options |= RegexOptions.IgnoreCase;
            }
            // Added for every flags value, so case-insensitive matching does not vary with the
            // current culture.
            options |= RegexOptions.CultureInvariant;
            patternText = pattern;
            return;
        }
        public sJO Match(string input)
        {
            sJO result = new sJO(input, Regex.Matches(input, patternText, options));
            return result;
        }
    }
}
