/*
 * Turns an integer of bit flags into .NET regex options and runs the stored pattern over an input,
 * returning the input together with all its matches in a KiN. The constructor sets the options and
 * pattern once, and each Matches call reuses them.
 */
using System.Text.RegularExpressions;
namespace dpp150Q {
    sealed class RegexMatcher {
        /// <summary>
        /// Flags 0 leave only CultureInvariant set.
        /// </summary>
        public RegexMatcher(string pattern) : this(pattern, 0) {
        }
        RegexOptions options = RegexOptions.None;
        string regexPattern = "";
        public RegexMatcher(string pattern, int flags) {
            options = RegexOptions.None;
            bool flagNotSet = !((flags & 1) == 1);
            if (!flagNotSet) {
                options |= RegexOptions.Singleline;
            }
            else {
                // Bit 2 is only tested when bit 1 is clear, so flags 3 gives Singleline without
                // Multiline.
                flagNotSet = !((flags & 2) == 2);
                if (!flagNotSet) {
                    options |= RegexOptions.Multiline;
                }
            }
            // Bit 4 adds IgnoreCase whatever the other bits are, so flags 5 gives Singleline,
            // IgnoreCase and CultureInvariant.
            flagNotSet = !((flags & 4) == 4);
            if (!flagNotSet) {
                options |= RegexOptions.IgnoreCase;
            }
            options |= RegexOptions.CultureInvariant;
            regexPattern = pattern;
        }
        public KiN Matches(string input) {
            // The static Regex.Matches is called with the stored pattern and options on every
            // call.
            KiN result = new KiN(input, Regex.Matches(input, regexPattern, options));
            return result;
        }
    }
}
