/*
 * Turns a bit-flag integer into regex options, matches the stored pattern against an input to
 * build a RegexMatchSet, and offers a static Replace that matches with flags 0 and passes the
 * replacement to that set.
 */
using System.Text.RegularExpressions;

namespace App.Records
{
    internal sealed class RegexReplacer 
    {

        public RegexReplacer(string pattern):this(pattern, 0)
        {
        }
        private RegexOptions options = 0;
        private string pattern = "";
        public RegexReplacer(string pattern, int flags)
        {
            options = RegexOptions.None;
            // Bit 1 takes precedence over bit 2: flags 3 gives Singleline alone, never Multiline.
            if ((flags & 1) == 1)
            {
                options |= RegexOptions.Singleline;
            }
            else
            {
                if ((flags & 2)== 2)
                {
                    options |= RegexOptions.Multiline;
                }
            }
            if ((flags & 4)==4)
            {
                options |= RegexOptions.IgnoreCase;
            }
            // CultureInvariant is added for every flag value.
            options |= RegexOptions.CultureInvariant;
            this.pattern = pattern;
        }
        public RegexMatchSet Match(string input)
        {
            MatchCollection matches = Regex.Matches(input, pattern, options);
            return new RegexMatchSet(input, matches);
        }
        public static string Replace(string input, string pattern, string replacement)
        {
            RegexReplacer replacer = new RegexReplacer(pattern, 0);
            RegexMatchSet matchSet = replacer.Match(input);
            // The input comes back unchanged unless n() on the set returns true.
            string result = (matchSet.n() ? matchSet.l(replacement) : input);
            return result;
        }
    }
}
