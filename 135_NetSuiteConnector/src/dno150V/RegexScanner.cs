/*
 * Wraps a regex pattern with integer flag bits, which the constructor turns into RegexOptions
 * once; Scan then runs the stored pattern over each input and hands phd the input with all its
 * matches.
 */
using System.Text.RegularExpressions;

namespace dno150V
{
    internal sealed class RegexScanner
    {
        /// <summary>
        /// Passing 0 means no flag bits, so only CultureInvariant applies.
        /// </summary>
        public RegexScanner(string pattern) : this(pattern, 0) { }

        private RegexOptions regexOptions = RegexOptions.None;
        private string regexPattern = "";

        /// <summary>
        /// Stores the pattern and options used when scanning text
        /// </summary>
        public RegexScanner(string pattern, int options)
        {
            regexOptions = System.Text.RegularExpressions.RegexOptions.None;

            // Bit 1 takes precedence over bit 2, so options 3 gives Singleline without Multiline.
            if ((options & 1) == 1)
                regexOptions |= System.Text.RegularExpressions.RegexOptions.Singleline;
            else if ((options & 2) == 2)
                regexOptions |= System.Text.RegularExpressions.RegexOptions.Multiline;

            if ((options & 4) == 4)
                regexOptions |= System.Text.RegularExpressions.RegexOptions.IgnoreCase;

            // Added whatever bits are passed.
            regexOptions |= System.Text.RegularExpressions.RegexOptions.CultureInvariant;
            regexPattern = pattern;
        }
        public phd Scan(string input)
        {
            // Null input makes Regex.Matches throw ArgumentNullException.
            phd result = new phd(input, Regex.Matches(input, regexPattern, regexOptions));
            return result;
        }
    }
}
