namespace AttributeFormatters
{
    internal sealed class PatternMatcher2
    {
        public PatternMatcher2(string pattern) : this(pattern, 0)
        {
        }
        
        public PatternMatcher2(string pattern, int options)
        {
            regexOptions = System.Text.RegularExpressions.RegexOptions.None;
            // Bit 1 wins over bit 2, because Multiline is checked only when bit 1 is clear;
            // options 3 gives Singleline alone.
            bool flag = (options & 1) == 1;
            if (flag)
            {
                regexOptions |= System.Text.RegularExpressions.RegexOptions.Singleline;
            }
            else
            {
                bool flag2 = (options & 2) == 2;
                if (flag2)
                {
                    regexOptions |= System.Text.RegularExpressions.RegexOptions.Multiline;
                }
            }
            // Bit 4 is independent of the others; options 5 gives Singleline plus IgnoreCase.
            bool flag3 = (options & 4) == 4;
            if (flag3)
            {
                regexOptions |= System.Text.RegularExpressions.RegexOptions.IgnoreCase;
            }
            // CultureInvariant is added for every options value, including 0.
            regexOptions |= System.Text.RegularExpressions.RegexOptions.CultureInvariant;
            this.pattern = pattern;
        }
        
        public MatchResult Match(string input)
        {
            MatchResult result = new MatchResult(input, System.Text.RegularExpressions.Regex.Matches(input, this.pattern, regexOptions));
            return result;
        }
        
        public static string Replace(string input, string pattern, string replacement)
        {
            PatternMatcher2 regex = new PatternMatcher2(pattern, 0);
            MatchResult match = regex.Match(input);
            string result;
            bool flag = !match.g();
            if (flag)
            {
                result = input;
            }
            else
            {
                result = match.I(replacement);
            }
            return result;
        }
        
        private System.Text.RegularExpressions.RegexOptions regexOptions = System.Text.RegularExpressions.RegexOptions.None;
        
        private string pattern = "";
    }
}
