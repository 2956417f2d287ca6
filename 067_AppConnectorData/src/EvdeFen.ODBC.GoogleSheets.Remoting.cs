/*
 * Runs a stored regex pattern against input strings, turning an integer flag set into RegexOptions
 * and wrapping the matches in a RegexMatchSet. ReplacePattern builds a flag-free matcher and
 * returns the input untouched unless F reports true.
 */
using System.Text.RegularExpressions;
namespace App.Connector.Data
{
    internal sealed class RegexMatcher
    {
        public RegexMatcher(string pattern) : this(pattern, 0) {
        }
        private RegexOptions regexOptions = RegexOptions.None;
        private string regexPattern = "";
        public RegexMatcher(string pattern, int options) {
            regexOptions = RegexOptions.None;
            // Bit 1 wins over bit 2, so options 3 gives Singleline only.
            if ((options & 1) == 1) {
                regexOptions |= RegexOptions.Singleline;
            } else if ((options & 2) == 2) {
                regexOptions |= RegexOptions.Multiline;
            }
            // Bit 4 adds independently, e.g. options 5 gives Singleline and IgnoreCase.
            if ((options & 4) == 4) {
                regexOptions |= RegexOptions.IgnoreCase;
            }
            // Added for every options value, including 0.
            regexOptions |= RegexOptions.CultureInvariant;
            regexPattern = pattern;
        }
        public RegexMatchSet Matches(string input) {
            RegexMatchSet result = new RegexMatchSet(input, Regex.Matches(input, regexPattern, regexOptions));
            return result;
        }
        public static string ReplacePattern(string input, string pattern, string replacement) {
            string result;
            RegexMatcher matcher = new RegexMatcher(pattern, 0);
            RegexMatchSet matchSet = matcher.Matches(input);
            bool condition = !matchSet.F();
            if (condition) {
                result = input;
            } else {
                result = matchSet.d(replacement);
            }
            return result;
        }
    }
}
