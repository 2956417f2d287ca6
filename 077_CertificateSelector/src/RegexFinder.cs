using System;
using System.Text.RegularExpressions;

namespace CertificateSelector
{
    sealed class RegexFinder
    {
        /// <summary>
        /// Flags of 0 give case-sensitive matching with no Singleline or Multiline option.
        /// </summary>
        public RegexFinder(string pattern)
            : this(pattern, 0)
        {
        }
        System.Text.RegularExpressions.RegexOptions regexOptions = System.Text.RegularExpressions.RegexOptions.None;
        string regexPattern = "";

        /// <summary>
        /// Create a RegexFinder object based on the pattern
        /// </summary>
        public RegexFinder(string pattern, int flags)
        {
            regexOptions = RegexOptions.None;

            // Bit 0x01 selects Singleline and bit 0x02 selects Multiline, but only one of them
            // applies: when both are set, only Singleline is used.
            if ((flags & 0x01) == 0x01)
            {
                regexOptions = regexOptions | RegexOptions.Singleline;
            }
            else if ((flags & 0x02) == 0x02)
            {
                regexOptions = regexOptions | RegexOptions.Multiline;
            }

            if ((flags & 0x04) == 0x04)
            {
                regexOptions = regexOptions | RegexOptions.IgnoreCase;
            }

            // CultureInvariant is always added, so IgnoreCase matching does not depend on the
            // current culture.
            regexOptions = regexOptions | RegexOptions.CultureInvariant;
            regexPattern = pattern;
        }

        /// <summary>
        /// Compare the given input string with the base pattern
        /// </summary>
        public MatchResult Matches(string input)
        {
            MatchResult result = new MatchResult(input, System.Text.RegularExpressions.Regex.Matches(input, regexPattern, regexOptions));
            return result;
        }

        /// <summary>
        /// Replace the match of the pattern in the input string, or return the input unchanged
        /// </summary>
        public static string ReplaceFirst(string input, string pattern, string replacement)
        {
            // Uses flags 0, so the pattern is matched case-sensitively with default line handling.
            RegexFinder finder = new RegexFinder(pattern, 0);
            MatchResult result = finder.Matches(input);
            string output;
            if (!result.Success())
            {
                output = input;
                // No match was found
            }
            else
            {
                output = result.Replace(replacement);
            }
            return output;
        }

    }
}
