/*
 * Wraps a pattern and integer flag bits as .NET regex options, then runs the pattern against input
 * strings, handing each input and its collection of matches to MlJ.
 */
namespace ixterex
{
    internal sealed class RegexMatcher
    {
        #region Fields

        private System.Text.RegularExpressions.RegexOptions options = System.Text.RegularExpressions.RegexOptions.None;
        private string pattern = "";

        #endregion Fields

        public RegexMatcher(string pattern) : this(pattern, 0)
        {
        }

        /// <summary>
        /// Bit 1 selects Singleline and, only when it is clear, bit 2 selects Multiline, so flags 3
        /// yields Singleline alone; bit 4 adds IgnoreCase, and CultureInvariant is always added.
        /// </summary>
        public RegexMatcher(string pattern, int flags)
        {
            options = System.Text.RegularExpressions.RegexOptions.None;
            bool flagSet = ((flags & 1) == 1);
            if (flagSet == true)
            {
                options |= System.Text.RegularExpressions.RegexOptions.Singleline;
            }
            else
            {
                flagSet = ((flags & 2) == 2);
                if (flagSet == true)
                {
                    options |= System.Text.RegularExpressions.RegexOptions.Multiline;
                }
            }
            flagSet = ((flags & 4) == 4);
            if (flagSet == true)
            {
                options |= System.Text.RegularExpressions.RegexOptions.IgnoreCase;
            }
            options |= System.Text.RegularExpressions.RegexOptions.CultureInvariant;
            this.pattern = pattern;
        }

        public MlJ Match(string input)
        {
            // The pattern is parsed on each call through the static Regex API, so an invalid
            // pattern throws here rather than in the constructor.
            MlJ result = new MlJ(input, System.Text.RegularExpressions.Regex.Matches(input, pattern, options));
            return result;
        }
    }
}
