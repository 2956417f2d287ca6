/*
 * Stores a pattern with regex options taken from a bit-flag integer, then runs it over input
 * strings and wraps the matches in a results object.
 */
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Management;

using XeroRsbScripts;

namespace XeroRsbScripts {
    sealed class PatternMatcher2 {
        RegexOptions N = RegexOptions.None;
        public PatternMatcher2(string a) : this(a,0) { }
        string C = "";
        public PatternMatcher2(string a, int b) {
            N = RegexOptions.None;
            // Bit 1 wins over bit 2, so b = 3 gives Singleline, not Multiline.
            if((b & 1) == 1) {
                N |= RegexOptions.Singleline;
            } else if((b & 2) == 2) {
                N |= RegexOptions.Multiline;
            }
            if((b & 4) == 4) {
                N |= RegexOptions.IgnoreCase;
            }
            // Added for every b, including 0.
            N |= RegexOptions.CultureInvariant;
            C = a;
        }
        public MatchResults FindMatches(string a) {
            // The stored pattern string is handed to the static Regex.Matches on each call.
            MatchResults match = new MatchResults(a, Regex.Matches(a, C, N));
            return match;
        }
    }
}
