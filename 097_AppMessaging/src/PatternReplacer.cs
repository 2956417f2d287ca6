/*
 * Wraps a regular expression pattern whose option flags come from an integer bitmask, runs it
 * against input to produce a MatchResult, and offers a static helper that applies a replacement
 * only when the pattern matches.
 */
using System;

namespace App.Messaging
{
    /// <summary>
    /// Provides regular expression matching.
    /// </summary>
    internal sealed class PatternReplacer
    {
        #region Fields
        private System.Text.RegularExpressions.RegexOptions options = System.Text.RegularExpressions.RegexOptions.None;

        private string pattern = "";
        #endregion

        #region Constructors
        public PatternReplacer(string pattern) : this(pattern, 0)
        {
        }

        public PatternReplacer(string pattern, int options)
        {
            this.options = System.Text.RegularExpressions.RegexOptions.None;
            // Bit 1 takes precedence over bit 2, so options 3 yields Singleline without Multiline,
            // while options 6 yields Multiline plus IgnoreCase.
            if ((options & 1) == 1)
            {
                this.options |= System.Text.RegularExpressions.RegexOptions.Singleline;
            }
            else if ((options & 2) == 2)
            {
                this.options |= System.Text.RegularExpressions.RegexOptions.Multiline;
            }
            if ((options & 4) == 4)
            {
                this.options |= System.Text.RegularExpressions.RegexOptions.IgnoreCase;
            }
            // CultureInvariant is added for every options value, including 0.
            this.options |= System.Text.RegularExpressions.RegexOptions.CultureInvariant;
            this.pattern = pattern;
        }
        #endregion

        #region Methods
        public MatchResult Matches(string input)
        {
            // The match collection is passed to MatchResult along with the input it was found in.
            MatchResult num = new MatchResult(input, System.Text.RegularExpressions.Regex.Matches(input, this.pattern, this.options));
            return num;
        }

        public static string ReplaceIfMatched(string input, string pattern, string replacement)
        {
            // Options 0 means the pattern runs case-sensitively with only CultureInvariant set.
            PatternReplacer num = new PatternReplacer(pattern, 0);
            MatchResult num1 = num.Matches(input);
            string str;
            if (!num1.IsMatch())
            {
                // Without a match, the same input string is returned unchanged.
                str = input;
            }
            else
            {
                str = num1.Replace(replacement);
            }
            return str;
        }
        #endregion
    }
}
