/*
 * Wraps .NET Regex behind a small flag-driven API. The constructor turns an integer flag set into
 * RegexOptions and stores the pattern, Matches runs the regex over an input and hands the input
 * plus its matches to a MatchSet, and ReplaceFirst chains the two.
 */
namespace Records
{
    using System;
    using System.Text.RegularExpressions;

    internal sealed class PatternMatcher
    {                
        public PatternMatcher(string pattern) : this(pattern, 0)
        {
        }

        public PatternMatcher(string pattern, int flags)
        {
            options = RegexOptions.None;
            // Bit 1 gives Singleline; bit 2 adds Multiline only when bit 1 is clear, so flags 3
            // yield Singleline alone, while flags 6 yield Multiline plus IgnoreCase.
            bool e = !((flags & 1) == 1);
            if (!e)
            {
                this.options |= RegexOptions.Singleline;
            }
            else
            {
                e = !((flags & 2) == 2);
                if (!e)
                {
                    this.options |= RegexOptions.Multiline;
                }
            }
            e = !((flags & 4) == 4);
            if (!e)
            {
                this.options |= RegexOptions.IgnoreCase;
            }
            // CultureInvariant is added for every flag value, including 0.
            this.options |= RegexOptions.CultureInvariant;
            this.pattern = pattern;
        }
       
        public MatchSet Matches(string input)
        {
            MatchSet c = new MatchSet(input, Regex.Matches(input, this.pattern, this.options));
            return c;
        }

        public static string ReplaceFirst(string input, string pattern, string replacement)
        {
            PatternMatcher f = new PatternMatcher(pattern, 0);
            MatchSet h = f.Matches(input);
            string i;
            // With no match the original input string is returned as is.
            bool j = h.HasMatches();
            if (!j)
            {                
                i = input;
            }
            else
            {
                i = h.Replace(replacement);
            }
            return i;
        }

        private RegexOptions options = RegexOptions.None;
        private string pattern = "";
    }
}
