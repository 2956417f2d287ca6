/*
 * Runs a stored regex pattern with flag-derived options over input text, passing the input and all
 * matches to a bMj.
 */
using System;
using System.Text.RegularExpressions;

namespace dpp150W {
    internal sealed class PatternMatcher {
        public PatternMatcher(String pattern) : this(pattern, 0) {}
        private RegexOptions options = RegexOptions.None;
        private String pattern = "";
        public PatternMatcher(String pattern, int flags) {
            options = RegexOptions.None;
            // Bit 1 selects Singleline and overrides bit 2 (Multiline), so flags 3 gives
            // Singleline only, while bit 4 adds IgnoreCase independently.
            if ((flags & 1) == 1)
                options |= RegexOptions.Singleline;
            else if ((flags & 2) == 2)
                options |= RegexOptions.Multiline;
            if ((flags & 4) == 4)
                options |= RegexOptions.IgnoreCase;
            options |= RegexOptions.CultureInvariant;
            this.pattern = pattern;
        }
        public bMj Match(string input) {
            // The static Regex.Matches call is given the pattern string and options anew on every
            // call.
            bMj result = new bMj(input,
                Regex.Matches(input, pattern, options));
            return result;
        }
    }
}
