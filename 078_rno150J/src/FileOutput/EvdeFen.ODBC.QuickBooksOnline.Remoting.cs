/*
 * Turns an integer bit mask into regex options and wraps the matches of a stored pattern in a
 * MatchCursor. The static ReplaceMatch builds a replacer with flags 0, then returns either the
 * input unchanged or the cursor's v result, chosen by the cursor's r result.
 */
using System.Data.Odbc;
using System.Resources;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.Text.RegularExpressions;
using System.Web;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace FileOutput {
    internal sealed class PatternReplacer {
        private RegexOptions options = RegexOptions.None;
        private string pattern = "";

        public PatternReplacer(string pattern) : this(pattern, 0) { }
        /// <summary>
        /// Bit 1 selects Singleline, bit 2 selects Multiline only when bit 1 is clear, and bit 4
        /// adds IgnoreCase; for example 3 gives Singleline alone and 6 gives Multiline plus
        /// IgnoreCase.
        /// </summary>
        public PatternReplacer(string pattern, int flags) {
            this.options = RegexOptions.None;
            if ((flags & 1) == 1) {
                this.options |= RegexOptions.Singleline;
            }
            else if ((flags & 2) == 2) {
                this.options |= RegexOptions.Multiline;
            }
            if ((flags & 4) == 4) {
                this.options |= RegexOptions.IgnoreCase;
            }
            // CultureInvariant is added for every flags value, including 0.
            this.options |= RegexOptions.CultureInvariant;
            this.pattern = pattern;
        }
        public MatchCursor FindMatches(string input) {
            // The pattern is first parsed here, not in the constructor, so an invalid pattern
            // throws ArgumentException only when this method runs.
            MatchCursor cursor = new MatchCursor(input, System.Text.RegularExpressions.Regex.Matches(input, this.pattern, this.options));
            return cursor;
        }
        public static string ReplaceMatch(string input, string pattern, string replacement) {
            // With flags 0 the only option applied is CultureInvariant.
            PatternReplacer replacer = new PatternReplacer(pattern, 0);
            MatchCursor cursor = replacer.FindMatches(input);
            string result;
            // When r() returns false the same input string is returned.
            if (!cursor.r()) {
                result = input;
            }
            else {
                result = cursor.v(replacement);
            }
            return result;
        }
    }
}
