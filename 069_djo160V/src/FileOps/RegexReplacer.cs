/*
 * Turns an integer flag set into regex options, runs the stored pattern over input text, and wraps
 * the input and its matches in a MatchSet; a static helper chooses between the input itself and a
 * replacement-based result.
 */
using System;
using System.Text.RegularExpressions;

namespace FileOps
{
    sealed class RegexReplacer
    {
        public RegexReplacer(string pattern) : this(pattern, 0) { }
        RegexOptions options = RegexOptions.None;
        String pattern = "";
        public RegexReplacer(string pattern, int options)
        {
            // Bit 0x2 gives Multiline only when 0x1 is clear, so options value 3 yields Singleline
            // alone.
            if ((options & 0x1) == 0x1)
                this.options |= RegexOptions.Singleline;
            else if ((options & 0x2) == 0x2)
                this.options |= RegexOptions.Multiline;
            // Bit 0x4 adds IgnoreCase independently of the other bits.
            if ((options & 0x4) == 0x4)
                this.options |= RegexOptions.IgnoreCase;
            this.options |= RegexOptions.CultureInvariant;
            this.pattern = pattern;
        }

        public MatchSet Matches(string input)
        {
            MatchSet match = new MatchSet(input, Regex.Matches(input, pattern, options));
            return match;
        }

        public static String ReplaceIfMatch(String input, String pattern, String replacement)
        {
            // Flag value 0 leaves only CultureInvariant set, so matching here is case-sensitive.
            RegexReplacer V = new RegexReplacer(pattern, 0);
            MatchSet match = V.Matches(input);
            String Value;
            if (match.I() == false)
                Value = input;
            else
                Value = match.l(replacement);
            return Value;
        }
    }
}
