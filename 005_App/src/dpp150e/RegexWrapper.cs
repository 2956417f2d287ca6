/*
 * Converts an integer flag mask into RegexOptions once at construction, then runs the stored
 * pattern over each input and wraps the input with its MatchCollection in a gPU.
 */
using System.Text.RegularExpressions;

namespace dpp150e
{
    internal sealed class RegexWrapper
    {
        #region Constructors
        /// <summary>
        /// With flags 0, only CultureInvariant is applied.
        /// </summary>
        public RegexWrapper(string pattern)
            : this(pattern, 0)
        {
        }

        #endregion

        #region Methods
        public gPU Matches(string input)
        {
            gPU matchCollection = new gPU(input, Regex.Matches(input, regexPattern, options));
            return matchCollection;
        }
        #endregion

        #region Private Fields
        private RegexOptions options = RegexOptions.None;
        private string regexPattern = "";
        #endregion

        #region Constructors
        public RegexWrapper(string pattern, int flags)
        {
            options = RegexOptions.None;

            // Bit 1 wins over bit 2, so flags 3 gives Singleline without Multiline.
            if ((flags & 1) == 1)
            {
                options |= RegexOptions.Singleline;
            }
            else if ((flags & 2) == 2)
            {
                options |= RegexOptions.Multiline;
            }

            // Bit 4 is checked separately, so flags 6 gives Multiline plus IgnoreCase.
            if ((flags & 4) == 4)
            {
                options |= RegexOptions.IgnoreCase;
            }

            options |= RegexOptions.CultureInvariant;
            regexPattern = pattern;
        }
        #endregion
    }
}
