/*
 * Runs a regular expression, with options decoded from an integer bit mask, against input text,
 * and offers a static one-call replacement helper built on the match result.
 */
using System.Text.RegularExpressions;

namespace App.Labels
{
    internal sealed class PatternReplacer
    {
        /// <summary>
        /// Flags 0 leaves only CultureInvariant set.
        /// </summary>
        public PatternReplacer(string pattern) : this(pattern, 0) { }
        private RegexOptions options = RegexOptions.None;
        private string pattern = "";
        public PatternReplacer(string pattern, int flags)
        {
            options = RegexOptions.None;
            // Bit 2 (Multiline) is read only when bit 1 (Singleline) is clear, so flags 3 gives
            // Singleline alone, while flags 6 gives Multiline plus IgnoreCase.
            bool singleLine = (flags & 1) == 1;
            if (singleLine)
                options |= RegexOptions.Singleline;
            else if ((flags & 2) == 2)
                options |= RegexOptions.Multiline;
            if ((flags & 4) == 4)
                options |= RegexOptions.IgnoreCase;
            // Added whatever the flags are.
            options |= RegexOptions.CultureInvariant;
            this.pattern = pattern;
        }

        public RegexMatchResult FindMatches(string input)
        {
            // Uses the static Regex.Matches with the stored pattern and options.
            RegexMatchResult result = new RegexMatchResult(input, Regex.Matches(input, pattern, options));
            return result;
        }

        public static string Replace(string input, string pattern, string replacement)
        {
            PatternReplacer replacer = new PatternReplacer(pattern);
            RegexMatchResult matches = replacer.FindMatches(input);
            string output;
            // When q() is false the input is returned as is; otherwise R produces the output.
            if (!matches.q())
                output = input;
            else
                output = matches.R(replacement);
            return output;
        }
    }

}
