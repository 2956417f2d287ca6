/*
 * Wraps a regular expression pattern and option flags, and passes match results to PatternMatches;
 * ReplaceIfMatch builds an instance with no options, finds matches and returns the source
 * unchanged when none are reported.
 */
using System;
using System.Text.RegularExpressions;
namespace SharePointProvider
{
    sealed class PatternReplacer
    {
        #region Pattern dependent Declarations
        public PatternReplacer(string pattern)
            : this(pattern, 0)
        {
        }
        private RegexOptions regexOptions = RegexOptions.None;
        private string regexPattern = "";
        /// <summary>
        /// Bit 1 selects Singleline and takes precedence over bit 2 (Multiline), so 3 yields only
        /// Singleline; bit 4 adds IgnoreCase, so 7 gives Singleline, IgnoreCase and
        /// CultureInvariant.
        /// </summary>
        public PatternReplacer(string pattern, int options)
        {
            regexOptions = RegexOptions.None;
            if ((options & 1) == 1)
            {
                regexOptions |= RegexOptions.Singleline;
            }
            else if ((options & 2) == 2)
            {
                regexOptions |= RegexOptions.Multiline;
            }
            if ((options & 4) == 4)
            {
                regexOptions |= RegexOptions.IgnoreCase;
            }
            regexOptions |= RegexOptions.CultureInvariant;
            regexPattern = pattern;
        }

        public PatternMatches FindMatches(string input)
        {
            // Only the pattern string and options are stored, so the pattern is parsed again on
            // each call.
            PatternMatches match = new PatternMatches(input, Regex.Matches(input, regexPattern, regexOptions));
            return match;
        }
        #endregion

        public static string ReplaceIfMatch(string source, string pattern, string replacement)
        {
            PatternReplacer regExpr = new PatternReplacer(pattern, 0);
            PatternMatches match = regExpr.FindMatches(source);
            string retStr = "";

            if (! match.IsMatch())
                retStr = source;
            else
                retStr = match.Replace(replacement);
            return retStr;
        }
    }
}
