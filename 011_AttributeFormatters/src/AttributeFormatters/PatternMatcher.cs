using System.Text.RegularExpressions;

namespace AttributeFormatters
{
    /// <summary>
    /// Applies a regular expression to input texts
    /// </summary>
    internal sealed class PatternMatcher
    {
        /// <summary>
        /// Create a PatternMatcher
        /// </summary>
        /// <param name="pattern">The Regex pattern to use when matching strings</param>
        public PatternMatcher(string pattern)
            : this(pattern, 0)
        { }
        private RegexOptions options = RegexOptions.None;
        private string pattern = "";
        /// <summary>
        /// Create a PatternMatcher
        /// </summary>
        /// <param name="pattern">The Regex pattern to use when matching strings</param>
        /// <param name="flags">The options for matching: 1 = Singleline, otherwise 2 = Multiline;
        /// 4 = IgnoreCase.</param>
        public PatternMatcher(string pattern, int flags)
        {
            this.options = RegexOptions.None;
            // Bit 1 wins over bit 2, so flags 3 gives Singleline only and never both modes; bits
            // above 4 are ignored.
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
            // Added for every flags value, so IgnoreCase matching does not depend on the current
            // thread culture.
            this.options |= RegexOptions.CultureInvariant;
            this.pattern = pattern;
        }
        /// <summary>
        /// applies the pattern to an input text and returns a PatternMatchResult containing all matches.
        /// </summary>
        /// <param name="input">The input text</param>
        /// <returns>A PatternMatchResult containing all matches</returns>
        public PatternMatchResult Match(string input)
        {
            // The pattern is only parsed here, so an invalid pattern throws ArgumentException on
            // Match rather than in the constructor.
            PatternMatchResult result = new PatternMatchResult(input,
                System.Text.RegularExpressions.Regex.Matches(input, this.pattern, this.options));
            return result;
        }
    }
}
