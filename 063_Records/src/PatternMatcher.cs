namespace Records
{
    /// <summary>
    /// Class for returning Match objects
    /// </summary>
    internal sealed class PatternMatcher
    {
        System.Text.RegularExpressions.RegexOptions options = System.Text.RegularExpressions.RegexOptions.None;
        string pattern = "";

        /// <summary>
        /// Creates a matcher for the pattern with default options.
        /// </summary>
        /// <param name="pattern">The regular expression.</param>
        public PatternMatcher(string pattern) : this(pattern, 0)
        {}

        /// <summary>
        /// Creates a matcher for the pattern with the given option flags.
        /// </summary>
        /// <param name="pattern">The regular expression.</param>
        /// <param name="flags">1 = single line, 2 = multi line, 4 = ignore case.</param>
        public PatternMatcher(string pattern, int flags)
        {
            options = System.Text.RegularExpressions.RegexOptions.None;

            if ((flags & 1) == 1)
            {
                options |= System.Text.RegularExpressions.RegexOptions.Singleline;
            }

            else if ((flags & 2) == 2)
            {
                options |= System.Text.RegularExpressions.RegexOptions.Multiline;
            }

            if ((flags & 4) == 4)
            {
                options |= System.Text.RegularExpressions.RegexOptions.IgnoreCase;
            }

            // CultureInvariant is always added, so case-insensitive matching does not depend on
            // the current culture.
            options |= System.Text.RegularExpressions.RegexOptions.CultureInvariant;

            // The pattern is only checked when a match runs, so an invalid pattern throws in
            // FindMatches, not here.
            this.pattern = pattern;

        }

        /// <summary>
        /// Finds all matches of the pattern in the input.
        /// </summary>
        /// <param name="input">The text to search.</param>
        public MatchResult FindMatches(string input)
        {
            MatchResult d = new MatchResult(input,System.Text.RegularExpressions.Regex.Matches(input, pattern, options));
            return d;
        }

        /// <summary>
        /// Replaces all matches of the pattern in the input.
        /// </summary>
        /// <param name="input">The text to search.</param>
        /// <param name="pattern">The regular expression.</param>
        /// <param name="replacement">The replacement text.</param>
        public static string ReplaceMatches(string input, string pattern, string replacement)
        {
            // Flags are 0, so replacement is always case-sensitive.
            PatternMatcher j = new PatternMatcher(pattern, 0);
            MatchResult d = j.FindMatches(input);
            // When v() is false, the input instance itself is returned.
            if (!d.v())
                return input;
            return d.Q(replacement);
        }

    }
}
