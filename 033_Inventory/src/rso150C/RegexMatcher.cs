/*
 * Maps a bit-flag integer to regex options and matches the stored pattern against input, wrapping
 * the input and its matches in JPy.
 */
using System.Text.RegularExpressions;

namespace rso150C {
    internal sealed class RegexMatcher {
        public RegexMatcher(string pattern) : this(pattern, 0) { }
        private RegexOptions options = RegexOptions.None;
        private string patternText = "";
        public RegexMatcher(string pattern, int flags) {
            options = RegexOptions.None;
            // Bit 1 selects Singleline and overrides bit 2: flags 3 yields Singleline only, while
            // flags 2 yields Multiline.
            bool notSet = !((flags & 1) == 1);
            if (!notSet) {
                options |= RegexOptions.Singleline;
            } else {
                notSet = !((flags & 2) == 2);
                if (!notSet) {
                    options |= RegexOptions.Multiline;
                }
            }

            // Bit 4 adds IgnoreCase whatever the other bits are.
            notSet = !((flags & 4) == 4);
            if (!notSet) {
                options |= RegexOptions.IgnoreCase;
            }

            // Applied for every flags value, including 0.
            options |= RegexOptions.CultureInvariant;
            patternText = pattern;
        }
        public JPy FindMatches(string input) {
            JPy result = new JPy(input, Regex.Matches(input, patternText, options));
            return result;
        }
    }
}
