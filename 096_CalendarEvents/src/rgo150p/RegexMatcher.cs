/*
 * Turns an integer bit set into .NET regex options and keeps a pattern, then each Matches call
 * runs that pattern over the input and hands the input and its match collection to an hDt.
 */
namespace rgo150p
{
    internal sealed class RegexMatcher
    {
        /// <summary>
        /// Flags of 0 leave only CultureInvariant set.
        /// </summary>
        public RegexMatcher(string pattern) : this(pattern, 0)
        {
        }

        private System.Text.RegularExpressions.RegexOptions options = System.Text.RegularExpressions.RegexOptions.None;
        private string pattern = "";
           
        public RegexMatcher(string pattern, int flags)
        {
            this.options = System.Text.RegularExpressions.RegexOptions.None;
            
            // Bit 1 selects Singleline, and bit 2 is checked only when bit 1 is clear, so flags 3
            // give Singleline without Multiline, while flags 6 give Multiline plus IgnoreCase.
            bool d = !((flags & 1) == 1);
  
            if (!d)
            {
                this.options |= System.Text.RegularExpressions.RegexOptions.Singleline;
            }
            else
            {
                d = !((flags & 2) == 2);
                if (!d)
                {
                    this.options |= System.Text.RegularExpressions.RegexOptions.Multiline;
                }
            }

            d = !((flags & 4) == 4);
            if (!d)
            {
                this.options |= System.Text.RegularExpressions.RegexOptions.IgnoreCase;
            }
            
            // Added for every flag value, so case-insensitive matching doesn't depend on the
            // current culture.
            this.options |= System.Text.RegularExpressions.RegexOptions.CultureInvariant;
                 
            this.pattern = pattern;
        }

        public hDt Matches(string input)
        {
            hDt m = new hDt(
                input, System.Text.RegularExpressions.Regex.Matches(input, this.pattern, this.options));

            return m;
        }
    }
}
