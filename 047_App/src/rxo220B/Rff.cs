/*
 * Turns bit flags into regex options and applies the stored pattern to inputs, handing all matches
 * to Rfw.
 */
using System;
using System.Text.RegularExpressions;

namespace rxo220B
{
    sealed class Rff
    {
        public Rff(String pattern) : this(pattern, 0) {
        }
        private RegexOptions options = RegexOptions.None;
        private String regexPattern = "";

        public Rff(String pattern, int flags)
        {
            options = RegexOptions.None;
            // Bit 1 beats bit 2: flags 3 yields Singleline only, never Multiline.
            if ((flags & 1) == 1) {
                options |= RegexOptions.Singleline;
            } else {
                if ((flags & 2) == 2) {
                    options |= RegexOptions.Multiline;
                }
            }
            if ((flags & 4) == 4) {
                options |= RegexOptions.IgnoreCase;
            }
            // Always added, so case-insensitive matching ignores the current culture.
            options |= RegexOptions.CultureInvariant;
            regexPattern = pattern;
        }
        public Rfw e(String input)
        {
            // The pattern is only parsed here, so an invalid one throws on use, not in the
            // constructor.
            Rfw result = new Rfw(input, Regex.Matches(input, regexPattern, options));
            return result;
        }
    }
}
