/*
 * Stores a pattern with regex options built from bit flags, and on each Match call finds all its
 * matches in an input and wraps them with that input.
 */
using System.Text.RegularExpressions;

namespace App.Items
{

    sealed class PatternMatcher
    {

        #region Constructors

        public PatternMatcher(string pattern) : this(pattern, 0)
        {
        }

        #endregion

        #region Fields

        RegexOptions options = RegexOptions.None;

        string pattern = "";

        #endregion


        #region Constructors

        public PatternMatcher(string pattern, int flags)
        {
            options = RegexOptions.None;
            // Bit 1 takes precedence: with flags 3, only Singleline is set, since the else skips
            // Multiline.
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
            options |= RegexOptions.CultureInvariant;
            this.pattern = pattern;
        }

        #endregion


        #region Methods

        public PatternMatchResult Match(string input)
        {
            // An invalid pattern is only detected here, when Regex.Matches throws, not at
            // construction.
            PatternMatchResult result = new PatternMatchResult(input, Regex.Matches(input, pattern, options));
            return result;
        }

        #endregion

    }

}
