/*
 * Turns an integer flag mask into regex options, then runs a stored pattern over input and wraps
 * every match in a RegexMatchResult. Substitute does this with no flags and returns either the
 * input or the result's output for the replacement.
 */
using System.Text.RegularExpressions;

namespace App.FileWriting
{
    internal sealed class RegexReplacer
    {
        public RegexReplacer(string pattern) : this(pattern, 0)
        {
        }

        public RegexReplacer(string pattern, int flags)
        {
            this.options = RegexOptions.None;
            // Bit 1 wins over bit 2: flags 3 yields Singleline without Multiline.
            if ((flags & 1) == 1)
            {
                this.options |= RegexOptions.Singleline;
            }
            else if ((flags & 2) == 2)
            {
                this.options |= RegexOptions.Multiline;
            }
            if ((flags & 4) == 4)
            {
                this.options |= RegexOptions.IgnoreCase;
            }
            // CultureInvariant is added whatever the flags.
            this.options |= RegexOptions.CultureInvariant;
            this.pattern = pattern;
        }


        public RegexMatchResult Search(string input)
        {
            // The pattern is first parsed here, so an invalid pattern throws on search, not on
            // construction.
            RegexMatchResult result = new RegexMatchResult(input, Regex.Matches(input, this.pattern, this.options));
            return result;
        }
        private RegexOptions options = RegexOptions.None;
        private string pattern = "";

        public static string Substitute(string input, string pattern, string replacement)
        {
            RegexReplacer replacer = new RegexReplacer(pattern, 0);
            RegexMatchResult result = replacer.Search(input);
            string output;
            if (!result.k())
            {
                output = input;
            }
            else
            {
                output = result.e(replacement);
            }
            return output;
        }
    }
}
