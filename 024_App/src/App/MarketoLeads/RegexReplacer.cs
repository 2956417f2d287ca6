/*
 * Wraps a pattern and option flags, collects the input's matches into a MatchSet, and offers a
 * static helper that finds matches with no flags and returns either the input or the MatchSet's K
 * result.
 */
namespace App.MarketoLeads {
    using System.Text.RegularExpressions;

    internal sealed class RegexReplacer {
        public RegexReplacer(string pattern) : this(pattern, 0) {
        }

        private RegexOptions options = RegexOptions.None;
        private string pattern = "";

        public RegexReplacer(string pattern, int flags) {
            this.options = RegexOptions.None;
            // Bit 1 wins over bit 2, so flags 3 gives Singleline only, while flags 6 gives
            // Multiline plus IgnoreCase.
            if ((flags & 1) == 1)    {
                this.options |= RegexOptions.Singleline;
            }
            else if ((flags & 2) == 2)    {
                this.options |= RegexOptions.Multiline;
            }
            if ((flags & 4) == 4)    {
                this.options |= RegexOptions.IgnoreCase;
            }
            // CultureInvariant is added for every flag value, including the zero flags of the
            // one-argument constructor.
            this.options |= RegexOptions.CultureInvariant;
            this.pattern = pattern;
        }

        public MatchSet FindMatches(string input) {
            MatchSet matchSet = new MatchSet(input, Regex.Matches(input, this.pattern, this.options));
            return matchSet;
        }

        public static string ReplaceMatches(string input, string pattern, string replacement) {
            RegexReplacer replacer = new RegexReplacer(pattern, 0);
            MatchSet matchSet = replacer.FindMatches(input);
            string result;
            // When g() is false the original input is returned unchanged.
            if (!matchSet.g())  {
                result = input;
            }
            else {
                result = matchSet.K(replacement);
            }
            return result;
        }
    }
}
