/*
 * Builds .NET regex options from integer flag bits, runs the stored pattern over an input, and
 * wraps the matches in a RegexMatches; the static Replace chains these steps.
 */
using System;
using System.Text.RegularExpressions;

namespace App.Keyed {
    sealed class RegexReplacer{
        public RegexReplacer(string pattern) : this(pattern, 0) { }
        private RegexOptions options = RegexOptions.None;
        private String pattern = "";

        public RegexReplacer(string pattern, int flags){
            options = RegexOptions.None;
            // Bit 1 takes priority over bit 2, so flags 7 give Singleline, IgnoreCase and
            // CultureInvariant, but not Multiline.
            if ((flags & 1) == 1){
                options |= RegexOptions.Singleline;
            }
            else if ((flags & 2) == 2){
                options |= RegexOptions.Multiline;
            }
            if ((flags & 4) == 4){
                options |= RegexOptions.IgnoreCase;
            }
            // Added whatever the flags, so flags 0 give CultureInvariant only.
            options |= RegexOptions.CultureInvariant;
            this.pattern = pattern;
        }

        public RegexMatches Match(string input){
            RegexMatches matches = new RegexMatches(input, Regex.Matches(input, pattern, options));
            return (matches);
        }

        public static string Replace(string input, string pattern, string replacement){
            RegexReplacer replacer = new RegexReplacer(pattern);
            RegexMatches matches = replacer.Match(input);
            // When this check fails, the input comes back unchanged.
            if (!matches.g()){
                return (input);
            }
            string result = matches.g(replacement);
            return (result);
        }
    }

}
