/*
 * Turns an integer flag mask into .NET regex options and runs a stored pattern against input
 * strings, passing the input and all matches to a PatternMatches object.
 */
using System.Text.RegularExpressions;

namespace ExactOnline.ExcelAddIn
{
    internal sealed class PatternMatcher
    {
        public PatternMatcher(string pattern) : this(pattern, 0)
        {
        }
        private RegexOptions regexOptions = RegexOptions.None;
        private string patternText = "";

        public PatternMatcher(string pattern, int flags)
        {
            this.regexOptions = RegexOptions.None;
            // Bit 1 selects Singleline and takes precedence over bit 2, so flags 3 yields
            // Singleline only.
            if ((flags & 1) == 1)
            {
                this.regexOptions |= RegexOptions.Singleline;
            }
            else if ((flags & 2) == 2)
            {
                this.regexOptions |= RegexOptions.Multiline;
            }
            // Bit 4 adds IgnoreCase regardless of the line-mode bits.
            if ((flags & 4) == 4)
            {
                this.regexOptions |= RegexOptions.IgnoreCase;
            }
            // CultureInvariant is added for every flags value, including 0.
            this.regexOptions |= RegexOptions.CultureInvariant;
            this.patternText = pattern;
        }

        public PatternMatches FindMatches(string input)
        {
            PatternMatches result = new PatternMatches(input, Regex.Matches(input, patternText, this.regexOptions));
            return result;
        }
    }
}
