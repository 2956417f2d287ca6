/*
 * Translates an integer bit mask into .NET RegexOptions and keeps them with the pattern text, so
 * that Matches can run the pattern over an input and wrap the results with that input in a pAB.
 */
using Sys = System;

namespace rno150y {
    internal sealed class RegexPattern {
        public RegexPattern(string pattern) : this(pattern, 0) {
        }
        private Sys.Text.RegularExpressions.RegexOptions options = Sys.Text.RegularExpressions.RegexOptions.None;
        private string patternText = "";
        /// <summary>
        /// Bit 1 selects Singleline, bit 2 Multiline and bit 4 IgnoreCase; for example, flags 5
        /// gives Singleline, IgnoreCase and CultureInvariant.
        /// </summary>
        public RegexPattern(string pattern, int flags) {
            this.options = Sys.Text.RegularExpressions.RegexOptions.None;
            bool notSet = !((flags & 1) == 1);
            if (!notSet) {
                 this.options |= Sys.Text.RegularExpressions.RegexOptions.Singleline;
            } else {
                // Bit 2 is checked only when bit 1 is clear, so flags 3 gives Singleline without
                // Multiline.
                notSet = !((flags & 2) == 2);
                if (!notSet) {
                     this.options |= Sys.Text.RegularExpressions.RegexOptions.Multiline;
                }
            }
            notSet = !((flags & 4) == 4);
            if (!notSet) {
                 this.options |= Sys.Text.RegularExpressions.RegexOptions.IgnoreCase;
            }
            // CultureInvariant is added whatever the flags, so flags 0 still yields this option.
            this.options |= Sys.Text.RegularExpressions.RegexOptions.CultureInvariant;
            this.patternText = pattern;
        }
        public pAB Matches(string input) {
            // The stored pattern and options are passed to Regex.Matches again on each call.
            pAB result = new pAB(input, Sys.Text.RegularExpressions.Regex.Matches(input, this.patternText, this.options));
            return result;
        }
    }
}
