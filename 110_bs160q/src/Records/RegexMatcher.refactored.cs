/*
 * Turns an integer flag word into .NET regex options and runs a stored pattern against input
 * strings, wrapping each input and its match collection in a RegexMatchSet.
 */
namespace Records {
    internal sealed class RegexMatcher {
        public RegexMatcher(string pattern)
            : this(pattern, 0) {
        }

        private System.Text.RegularExpressions.RegexOptions options = System.Text.RegularExpressions.RegexOptions.None;
        private string pattern = "";

        public RegexMatcher(string pattern, int flags) {
            options = System.Text.RegularExpressions.RegexOptions.None;

            // Bit 1 takes precedence: flags 3 yields Singleline only, because Multiline is checked
            // only when bit 1 is clear.
            bool singleline = ((flags & (int)1) == 1);
            if (singleline) {
                options |= System.Text.RegularExpressions.RegexOptions.Singleline;
            } else {
                bool multiline = ((flags & (int)2) == 2);
                if (multiline) {
                    options |= System.Text.RegularExpressions.RegexOptions.Multiline;
                }
            }

            bool caseInsensitive = ((flags & (int)4) == 4);
            if (caseInsensitive) {
                options |= System.Text.RegularExpressions.RegexOptions.IgnoreCase;
            }

            // CultureInvariant is added for every flag value, so IgnoreCase ignores the current
            // culture.
            options |= System.Text.RegularExpressions.RegexOptions.CultureInvariant;

            this.pattern = pattern;
        }

        /// <summary>
        /// 執行比對
        /// </summary>
        /// <param name="data">要比對的輸入字串</param>
        public RegexMatchSet FindMatches(string data) {
            // The pattern is parsed here, not in the constructor, so an invalid pattern throws
            // ArgumentException on the first call.
            RegexMatchSet result = new RegexMatchSet(data,
                System.Text.RegularExpressions.Regex.Matches(data, pattern, options));
            return result;

        }
    }
}
