/*
 * Translates integer flag bits into regex options, stores a pattern, and runs it against input to
 * build a MatchSet. The static helper makes a flag-free instance, matches once, and returns the
 * input unchanged unless S() on that MatchSet is true, in which case R(replacement) gives the
 * result.
 */
using System.Text.RegularExpressions;

namespace Components
{
    internal sealed class PatternReplacer
    {
        public PatternReplacer(string pattern) : this(pattern, 0)
        {
        }

        /// <summary>
        /// Bit 1 selects Singleline, else bit 2 selects Multiline, so with both set only Singleline
        /// applies. Bit 4 adds IgnoreCase, and CultureInvariant is always added. Example: flags 7
        /// gives Singleline, IgnoreCase and CultureInvariant.
        /// </summary>
        public PatternReplacer(string pattern, int flags)
        {
            this.options = RegexOptions.None;
            bool flag = (flags & 1) == 1;
            if (flag)
            {
                this.options |= RegexOptions.Singleline;
            }
            else
            {
                flag = (flags & 2) == 2;
                if (flag)
                {
                    this.options |= RegexOptions.Multiline;
                }
            }
            flag = (flags & 4) == 4;
            if (flag)
            {
                this.options |= RegexOptions.IgnoreCase;
            }
            this.options |= RegexOptions.CultureInvariant;
            this.pattern = pattern;
        }

        /// <summary>
        /// The pattern is parsed only here, so an invalid pattern throws an ArgumentException from
        /// each call rather than from the constructor.
        /// </summary>
        public MatchSet Match(string input)
        {
            MatchSet result = new MatchSet(input, Regex.Matches(input, this.pattern, this.options));
            return result;
        }

        public static string ReplaceIfMatched(string input, string pattern, string replacement)
        {
            // With flags 0 the options are just CultureInvariant.
            PatternReplacer replacer = new PatternReplacer(pattern, 0);
            MatchSet matchSet = replacer.Match(input);
            string result;
            bool flag = !matchSet.S();
            if (flag)
            {
                result = input;
            }
            else
            {
                result = matchSet.R(replacement);
            }
            return result;
        }

        private RegexOptions options = RegexOptions.None;

        private string pattern = "";
    }
}
