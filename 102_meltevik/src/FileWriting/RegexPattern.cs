/*
 * Turns bit flags into RegexOptions, runs the stored pattern over an input to build a
 * MatchResultSet, and offers a static helper that returns the input unchanged unless that set's
 * e() check passes, otherwise the result of its K call with the replacement.
 */
using System.Text.RegularExpressions;

namespace FileWriting {
    internal sealed class RegexPattern {
        public RegexPattern(string pattern) : this(pattern, 0) {
        }
        private RegexOptions options = RegexOptions.None;
        private string patternText = "";
        public RegexPattern(string pattern, int flags) {
            options = RegexOptions.None;
            // Bit 1 takes priority over bit 2, so flags 3 give Singleline only, because the
            // else-if never adds Multiline.
            if ((flags&1)==1) {
                options |= RegexOptions.Singleline;
            } else if ((flags&2)==2) {
                options |= RegexOptions.Multiline;
            }
            if ((flags&4)==4) {
                options |= RegexOptions.IgnoreCase;
            }
            // CultureInvariant is always added, so IgnoreCase matching does not depend on the
            // current culture.
            options |= RegexOptions.CultureInvariant;
            patternText = pattern;
        }
        
        public MatchResultSet Match(string input) {
            MatchResultSet r = new MatchResultSet(input,Regex.Matches(input,patternText,this.options));
            return r;
        } //Match
        
        public static string ReplaceMatches(string input, string pattern, string replacement) {
            RegexPattern rr = new RegexPattern(pattern,0);
            MatchResultSet m = rr.Match(input);
            string r;
            if (!m.e()) {
                r = input;
            } else {
                r = m.K(replacement);
            } //if
            return r;
        } //replace
    } //class
} //ns
