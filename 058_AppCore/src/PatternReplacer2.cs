/*
 * Compiles a pattern plus integer option flags into RegexOptions, runs it over input to build a
 * MatchSet2, and offers a static one-shot replace using default options.
 */
using System;
using System.Text.RegularExpressions;

namespace App.Core
{
    internal sealed class PatternReplacer2
    {

        // Constructor
        public PatternReplacer2(string pattern)
            : this(pattern, 0)
        {
        }
        private RegexOptions regexOptions = RegexOptions.None;
        private string pattern = "";
        // Constructor
        public PatternReplacer2(string pattern, int options)
        {
            regexOptions = RegexOptions.None;

            // Bit 1 takes precedence over bit 2: options 3 yields Singleline without Multiline.
            if ((options & 1) == 1)
            {
                regexOptions |= RegexOptions.Singleline;
            }
            else if ((options & 2) == 2)
            {
                regexOptions |= RegexOptions.Multiline;
            }

            // Bit 4 adds IgnoreCase on its own; options 5 gives Singleline plus IgnoreCase.
            if ((options & 4) == 4)
            {
                regexOptions |= RegexOptions.IgnoreCase;
            }

            regexOptions |= RegexOptions.CultureInvariant;

            this.pattern = pattern;
        }

        public MatchSet2 Match(string input)
        {
            MatchSet2 result = new MatchSet2(input, Regex.Matches(input, pattern, regexOptions));
            return result;
        }



        public static String Replace(string input, string pattern, string replacement)
        {
            PatternReplacer2 test = new PatternReplacer2(pattern);
            MatchSet2 result = test.Match(input);
            // With no match, the original input is returned without calling MatchSet2.Replace.
            if (!result.HasMatches())
                return input;
            return result.Replace(replacement);

        }
    }
}
