/*
 * Turns a pattern and a flag bitmask into .NET RegexOptions, collects all matches in an input, and
 * wraps the input and matches in a RegexMatchResult. The static Replace uses no flags and returns
 * the input unchanged when X() on the result is false, otherwise the value of i(replacement).
 */
using System.Text.RegularExpressions;
namespace FileStorage
{
    sealed class RegexReplacer
    {
        public RegexReplacer(string pattern):
        this(pattern, 0)
        { }
		private RegexOptions options=RegexOptions.None;
        private string pattern="";
        public RegexReplacer(string pattern, int flags)
        {
            options=RegexOptions.None;
            // Bit 1 wins over bit 2, so flags 3 gives Singleline without Multiline, and flags 6
            // gives Multiline plus IgnoreCase.
            if ((flags & 1) == 1)
            {
                options|=RegexOptions.Singleline;
            }
            else if ((flags & 2) == 2)
            {
                options|=RegexOptions.Multiline;
            }
            if ((flags & 4) == 4)
            {
                options|=RegexOptions.IgnoreCase;
            }
            options|=RegexOptions.CultureInvariant;
            this.pattern=pattern;
        }
        public RegexMatchResult Match(string input)
        {
            // Uses the static Regex.Matches, so nothing compiled is stored on the instance.
            RegexMatchResult result=new RegexMatchResult(input, Regex.Matches(input, this.pattern, this.options));
            return result;
        }
        public static string Replace(string input, string pattern, string replacement)
        {
            RegexReplacer replacer=new RegexReplacer(pattern);
            RegexMatchResult result=replacer.Match(input);
            if (!result.X())
            {
                return input;
            }
            return result.i(replacement);
        }
    }
}
