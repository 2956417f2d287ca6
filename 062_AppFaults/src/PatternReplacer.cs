/*
 * Holds a pattern with regex options decoded from flag bits, collects its matches in input into a
 * MatchResult, and offers a static helper that replaces only when d() is true.
 */
using System.Data.Common;
using System.Runtime.Remoting;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using Microsoft.Win32;

namespace App.Faults
{
    sealed class PatternReplacer
    {
        private RegexOptions options = RegexOptions.None;
        private string pattern = "";
        public MatchResult Match(string input) { MatchResult result = new MatchResult(input, Regex.Matches(input, pattern, options)); return result; }
        public PatternReplacer(string pattern) : this(pattern, 0) { }
        public PatternReplacer(string pattern, int flags) { options = RegexOptions.None;
            // Bit 1 picks Singleline over bit 2, so flags 3 yields no Multiline.
            if ((1 == (1 & flags))) { options |= RegexOptions.Singleline; } else if ((2 == (2 & flags))) { options |= RegexOptions.Multiline; }
            // Bit 4 adds IgnoreCase; CultureInvariant is always added.
            if ((4 == (4 & flags))) { options |= RegexOptions.IgnoreCase; } options |= RegexOptions.CultureInvariant; this.pattern = pattern; }
        /// <summary>
        /// Flags 0 leaves only CultureInvariant; if d() is false the input returns unchanged.
        /// </summary>
        public static string ReplaceIfMatch(string input, string pattern, string replacement) { PatternReplacer replacer = new PatternReplacer(pattern, 0); MatchResult result = replacer.Match(input); if (!result.d()) { return input; } else { return result.Q(replacement); } }
    }
}
