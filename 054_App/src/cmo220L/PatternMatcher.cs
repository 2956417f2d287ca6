/*
 * Turns an integer bit mask into .NET regex options, stores them with the pattern, and on each
 * Match call searches the given text and wraps the text and its matches in an xCN.
 */
using System.Text.RegularExpressions;
namespace cmo220L
{
    internal sealed class PatternMatcher
    {
        public PatternMatcher(string pattern):this(pattern,0)
        {
        }
        public PatternMatcher(string pattern,int flags)
        {
            options = RegexOptions.None; 
            // Bit 1 takes precedence over bit 2, so flags 3 yields only Singleline, while flags 6
            // yields Multiline plus IgnoreCase.
            if ((flags & 1) == 1) 
            {
                options |= RegexOptions.Singleline;
            }
            else
            {
                if ((flags & 2) == 2) 
                {
	                options |= RegexOptions.Multiline;
                }
            }
            if ((flags & 4) == 4)
            { 
                options |= RegexOptions.IgnoreCase;
            }
            // Always added, so case-insensitive matching does not depend on the current culture.
            options |= RegexOptions.CultureInvariant; 
            this.pattern = pattern;
        }
       
        public xCN Match(string text)
        {
            // The pattern is parsed on each call through the static Regex.Matches rather than held
            // as a compiled Regex instance.
            xCN sub = new xCN(text,System.Text.RegularExpressions.Regex.Matches(text, pattern, options));
            return sub;
        }

        private RegexOptions options = RegexOptions.None;
        private string pattern = "";


    }
}
