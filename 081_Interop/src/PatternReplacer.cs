/*
 * Runs a stored regex pattern with options built from an integer bit mask and wraps the resulting
 * matches in a MatchSet. The static ReplaceMatches builds a replacer with no flags, finds matches,
 * and hands replacement to that MatchSet only when something matched.
 */
using System;
using System.Text.RegularExpressions;

namespace Interop
{
    internal sealed class PatternReplacer
    {
        public PatternReplacer(string pattern) : this(pattern, 0)
        {
        }

        private RegexOptions options = RegexOptions.None;

        private string pattern = "";

        public PatternReplacer(string pattern, int flags)
        {
            this.options = RegexOptions.None;
            // Bit 1 takes priority over bit 2, so flags 3 gives Singleline without Multiline,
            // while flags 6 gives Multiline plus IgnoreCase.
            bool flag = (flags & 1) == 1;
            if (flag)
            {
                this.options |= RegexOptions.Singleline;
            }
            else
            {
                bool flag2 = (flags & 2) == 2;
                if (flag2)
                {
                    this.options |= RegexOptions.Multiline;
                }
            }
            bool flag3 = (flags & 4) == 4;
            if (flag3)
            {
                this.options |= RegexOptions.IgnoreCase;
            }
            // CultureInvariant is added whatever the flags are, including 0.
            this.options |= RegexOptions.CultureInvariant;
            this.pattern = pattern;
        }

        public MatchSet Find(string input)
        {
            // The input is passed to MatchSet along with the matches.
            MatchSet result = new MatchSet(input, Regex.Matches(input, this.pattern, this.options));
            return result;
        }

        public static string ReplaceMatches(string input, string pattern, string replacement)
        {
            PatternReplacer replacer = new PatternReplacer(pattern, 0);
            MatchSet matches = replacer.Find(input);
            string result;
            // With no matches the original input string is returned as is.
            bool flag = !matches.HasMatches();
            if (flag)
            {
                result = input;
            }
            else
            {
                result = matches.Replace(replacement);
            }
            return result;
        }
    }
}
