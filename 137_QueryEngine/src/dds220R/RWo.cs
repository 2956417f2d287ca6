/*
 * Holds a pattern and regex options built from integer flag bits, then matches input strings
 * against it and wraps the input and its matches in an RWB.
 */
using System;
using System.Text.RegularExpressions;
namespace dds220R {
    internal sealed class RWo {
        public RWo(String pattern): this(pattern, 0) {
        }
        private RegexOptions options = RegexOptions.None;
        private string regexPattern = "";
        public RWo(String pattern, Int32 flags) {
            this.options = RegexOptions.None;
            bool notSet = !((flags & 1) == 1);
            // Bit 1 wins over bit 2: flags 3 gives Singleline only, never Multiline.
            if (!notSet) {
                this.options |= RegexOptions.Singleline;
            } else {
                notSet = !((flags & 2) == 2);
                if (!notSet) {
                    this.options |= RegexOptions.Multiline;
                }
            }
            notSet = !((flags & 4) == 4);
            if (!notSet) {
                this.options |= RegexOptions.IgnoreCase;
            }
            // Added for every flag value, so case-insensitive matching does not depend on the
            // current culture.
            this.options |= RegexOptions.CultureInvariant;
            regexPattern = pattern;
        }
        public RWB p(String input) {
            // The pattern is parsed only here, so an invalid pattern throws on the first call, not
            // in the constructor.
            RWB result = new RWB(input, Regex.Matches(input, regexPattern, options));
            return result;
        }
    }
}
