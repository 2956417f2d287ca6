using System;
using System.Text.RegularExpressions;

namespace App.MarketoLeads
{
    #region PatternSearcher

    /// <summary>
    /// Represents a regular expression for matching.
    /// </summary>
    sealed class PatternSearcher
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the PatternSearcher class by
        /// using the specified regular-expression pattern.
        /// </summary>
        /// <param name="pattern">A regular expression pattern to match against the input string.</param>
        public PatternSearcher(String pattern)
            : this(pattern, 0)
        {
        }


        /// <summary>
        /// Initializes a new instance of the PatternSearcher class by
        /// using the specified regular-expression pattern and options.
        /// </summary>
        /// <param name="pattern">A regular expression pattern to match against the input string.</param>
        /// <param name="flags">A bitwise combination of system flags.</param> 
        public PatternSearcher(String pattern, Int32 flags)
        {
            this.options = RegexOptions.None;
            // Bit 1 wins over bit 2. With flags 3, only Singleline is set, so the two line modes
            // never combine.
            if ((flags & 1) == 1)
            {
                this.options |= RegexOptions.Singleline;
            }
            else if ((flags & 2) == 2)
            {
                this.options |= RegexOptions.Multiline;
            }
            // Bit 4 is independent of the first two bits; flags 6 gives Multiline with IgnoreCase.
            if ((flags & 4) == 4)
            {
                this.options |= RegexOptions.IgnoreCase;
            }
            // Always added, so IgnoreCase matching does not depend on the current culture.
            this.options |= RegexOptions.CultureInvariant;
            this.pattern = pattern;
        }
        private RegexOptions options = RegexOptions.None;
        private String pattern = "";
        #endregion
        #region Search

        /// <summary>
        /// Searches the input string for all matches of the regular expression.
        /// </summary>
        /// <param name="input">The input string to search for a match.</param>
        public MatchSet2 Search(String input)
        {
            // The constructor never parses the pattern, so an invalid one only fails here, with
            // ArgumentException.
            MatchSet2 matches = new MatchSet2(input, Regex.Matches(input, pattern, options));
            return matches;
        }
        #endregion
    }
    #endregion

}
