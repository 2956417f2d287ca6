/*
 * Turns an integer flag mask into .NET regex options at construction, then applies the stored
 * pattern to each input given to Matches and wraps that input with its matches in a KAn.
 */
using System.Text.RegularExpressions;
namespace dho150p
{
    internal sealed class RegexPattern
    {
        private const int SingleLineFlag = 1;
        private const int MultiLineFlag = 2;
        private const int IgnoreCaseFlag = 4;

        public RegexPattern(string pattern) : this(pattern, 0) { }
        private System.Text.RegularExpressions.RegexOptions options = System.Text.RegularExpressions.RegexOptions.None;
        private string patternText = "";
        public RegexPattern(string pattern, int flags)
        {
            options = System.Text.RegularExpressions.RegexOptions.None;
            // Single-line takes precedence over multi-line: flags 3 yields Singleline only, while
            // flags 6 yields Multiline plus IgnoreCase.
            if ((flags & SingleLineFlag) == SingleLineFlag)
            {
                options |= System.Text.RegularExpressions.RegexOptions.Singleline;
            }
            else if ((flags & MultiLineFlag) == MultiLineFlag)
            {
                options |= System.Text.RegularExpressions.RegexOptions.Multiline;
            }
            if ((flags & IgnoreCaseFlag) == IgnoreCaseFlag) { options |= System.Text.RegularExpressions.RegexOptions.IgnoreCase; }
            options |= System.Text.RegularExpressions.RegexOptions.CultureInvariant;
            patternText = pattern;
        }
        public KAn Matches(string input)
        {
            // The pattern is first parsed here, so an invalid pattern throws ArgumentException on
            // this call rather than in the constructor.
            KAn result = new KAn(input, System.Text.RegularExpressions.Regex.Matches(input, patternText, options));
            return result;
        }
    }
}
