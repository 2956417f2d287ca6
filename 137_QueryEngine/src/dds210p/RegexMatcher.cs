/*
 * Builds regex options from an integer bit mask, keeps the pattern, and matches it against input
 * strings, passing the input and all matches to gIJ.
 */
using System.Text.RegularExpressions;
namespace dds210p
{
    sealed class RegexMatcher
    {
        public RegexMatcher(string pattern) :this(pattern, 0)
        {            
        }
        RegexOptions options = RegexOptions.None;
        string patternText = "";
        public RegexMatcher(string pattern,int flags)
        {
            options = RegexOptions.None;
            // Bit 1 wins over bit 2, so flags 3 gives only Singleline, while flags 6 gives
            // Multiline with IgnoreCase.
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
            // Added for every flag value, so case-insensitive matching ignores the current
            // culture.
            options |= RegexOptions.CultureInvariant;
            patternText = pattern;
        }
        public gIJ Matches(string input)
        {
            var result = new gIJ(input, Regex.Matches(input, patternText, options));
            return result;
        }
    }
}
