/*
 * Turns an integer flag mask into .NET regex options, keeps the pattern, and on each call runs it
 * over the input, passing the input and the match collection to MatchResults.
 */
using System;
using System.Text.RegularExpressions;

namespace App.Pairs {
    internal sealed class PatternMatcher {
        public PatternMatcher(String pattern):this(pattern, 0x00) { }

        RegexOptions options = RegexOptions.None;
        String patternText = "";

        public PatternMatcher(String pattern,int flags) {
            options = RegexOptions.None;
            // Bit 0x01 selects Singleline, and only when it is clear does bit 0x02 add Multiline,
            // so flags 0x03 yield Singleline alone.
            bool isSet = ((flags & 0x01) == 0x01);
            if (isSet) {
                options |= RegexOptions.Singleline;
            } else {
                isSet = ((flags & 0x02) == 0x02);
                if (isSet) {
                    options |= RegexOptions.Multiline;
                }
            }
            isSet = ((flags & 0x04) == 0x04);
            if (isSet) {
                options |= RegexOptions.IgnoreCase;
            }
            // CultureInvariant is always added, so IgnoreCase ignores the current culture.
            options |= RegexOptions.CultureInvariant;

            patternText = pattern;
        }
        
        public MatchResults Matches(String input) {
            MatchResults results = new MatchResults(input, Regex.Matches(input, patternText, options));

            return results;
        }
    }
}
