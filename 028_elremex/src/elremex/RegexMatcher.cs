/*
 * Turns integer flag bits into .NET regex options at construction, then matches the stored pattern
 * against each input and passes the input with every match found to ANc.
 */
namespace elremex
{
    internal sealed class RegexMatcher
    {

        /// <summary>
        /// Zero flags give only CultureInvariant.
        /// </summary>
        public RegexMatcher(string pattern)
            : this(pattern, 0)
        {
        }

        private System.Text.RegularExpressions.RegexOptions options = System.Text.RegularExpressions.RegexOptions.None;
        private string pattern = "";

        public RegexMatcher(string pattern, int flags)
        {
            this.options = System.Text.RegularExpressions.RegexOptions.None;
            // Bit 1 wins over bit 2, so flags 3 yields Singleline without Multiline.
            bool notSet = !((flags & 1) == 1);
            if (!notSet)
            {
                this.options |= System.Text.RegularExpressions.RegexOptions.Singleline;
            }
            else
            {
                notSet = !((flags & 2) == 2);
                if (!notSet)
                {
                    this.options |= System.Text.RegularExpressions.RegexOptions.Multiline;
                }
            }
            notSet = !((flags & 4) == 4);
            if (!notSet)
            {
                this.options |= System.Text.RegularExpressions.RegexOptions.IgnoreCase;
            }
            // Added regardless of flags, so IgnoreCase ignores the current culture.
            this.options |= System.Text.RegularExpressions.RegexOptions.CultureInvariant;
            this.pattern = pattern;
        }

        public ANc Match(string input)
        {
            // The pattern is first parsed here, so an invalid one throws ArgumentException on
            // Match rather than in the constructor.
            ANc result = new ANc(input, System.Text.RegularExpressions.Regex.Matches(input, pattern, this.options));
            return result;
        }
    }
}
