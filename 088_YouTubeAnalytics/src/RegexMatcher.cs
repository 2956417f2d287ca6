using System.Text.RegularExpressions;

namespace YouTubeAnalytics
{
    /// <exclude/>
    /// <summary>
    /// A very simple and easy-to-use wrapper around RegEx operations.
    /// </summary>
    sealed class RegexMatcher
    {
        /// <summary>
        /// Regular constructor, RegEx options set to none.
        /// </summary>
        /// <param name="pattern">The regular expression used in the match.</param>    
        public RegexMatcher(string pattern) : this(pattern, 0) { }

        RegexOptions options = RegexOptions.None;
        string regexPattern = "";

        /// <summary>
        /// Override constructor, setting custom options in the second argument.
        /// </summary>
        /// <param name="pattern">The regular expression used in the match.</param>
        /// <param name="flags">The user options used.</param>
        public RegexMatcher(string pattern, int flags)
        {
            options = RegexOptions.None;
            // Bit 1 wins over bit 2: with flags 3 only Singleline is set and Multiline is dropped.
            if ((flags & 1) == 1)
            {
                options |= RegexOptions.Singleline;
            }
            else if ((flags & 2) == 2)
            {
                options |= RegexOptions.Multiline;
            }

            if ((flags & 4) == 4)
            {
                options |= RegexOptions.IgnoreCase;
            }

            // Always added, so IgnoreCase comparisons do not depend on the current culture.
            options |= RegexOptions.CultureInvariant;

            // The pattern is kept as text and only parsed in Find, so an invalid pattern throws
            // there rather than here.
            regexPattern = pattern;
        }

        /// <summary>
        /// Runs the Regex on an input string.
        /// </summary>
        /// <param name="input">The input string.</param>    
        /// <returns>Returns a MatchResultSet object</returns>
        public MatchResultSet Find(string input)
        {
            MatchResultSet result = new MatchResultSet(input, Regex.Matches(input, regexPattern, options));
            return result;
        }


        /// <summary>
        /// Checks if any of the input matches the criterium and modifies accordingly using a replacement string.
        /// </summary>
        /// <param name="input">Input.</param>    
        /// <param name="pattern">Matching expression.</param>    
        /// <param name="replacement">Replacement string.</param>    
        /// <returns>Returns a string with the possibly modified input.</returns>
        public static string ReplaceIfMatch(string input, string pattern, string replacement)
        {
            // Flags 0 means case-sensitive matching with only CultureInvariant set.
            RegexMatcher matcher = new RegexMatcher(pattern, 0);
            MatchResultSet matches = matcher.Find(input);
            string output;
            if (matches.m())
            {
                output = matches.w(replacement);
            }
            else
            {
                // With no match the caller gets back the same input string.
                output = input;
            }
            return output;
        }

    }


}
