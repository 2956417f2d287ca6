/*
 * Turns a pattern string and bit flags into .NET regex options, then finds every match in an input
 * and hands both the input and the matches to vBa. Replace runs a flag-free match first and only
 * calls vBa.m when vBa.I reports true.
 */
using System.Text.RegularExpressions;

namespace ur190W
{
    internal sealed class RegexPattern
    {
        private const int RE_SINGLELINE = 1;
        private const int RE_MULTILINE = 2;
        private const int RE_IGNORECASE = 4;

        public RegexPattern(string v) : this(v, 0)
        {
        }
        private RegexOptions regexOptions = RegexOptions.None;
        private string pattern = "";
        public RegexPattern(string v, int options)
        {
            regexOptions = RegexOptions.None;
            // Single-line wins over multi-line. For example, options 3 gives only Singleline, and
            // options 6 gives Multiline and IgnoreCase.
            if ((options & RE_SINGLELINE) == RE_SINGLELINE)
            {
                regexOptions |= RegexOptions.Singleline;
            }
            else if ((options & RE_MULTILINE) == RE_MULTILINE)
            {
                regexOptions |= RegexOptions.Multiline;
            }
            if ((options & RE_IGNORECASE) == RE_IGNORECASE)
            {
                regexOptions |= RegexOptions.IgnoreCase;
            }
            // This flag is always added, so case-insensitive matching does not depend on the
            // current culture.
            regexOptions |= RegexOptions.CultureInvariant;
            pattern = v;
        }
        public vBa Match(string s)
        {

            vBa result = new vBa(s, Regex.Matches(s, this.pattern, regexOptions));
            return result;
        }
        public static string Replace(string input, string regexPattern, string replacement)
        {
            // Flag value 0 leaves only CultureInvariant set.
            RegexPattern vb = new RegexPattern(regexPattern, 0);
            vBa vb2 = vb.Match(input);
            string result;
            // If I() is false, the original input string is returned unchanged.
            if (!vb2.I())
            {
                result = input;
            }
            else
            {
                result = vb2.m(replacement);
            }
            return result;
        }
    }
}
