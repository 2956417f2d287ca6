/*
 * Stores a regex pattern with options built from integer flags, then runs it over each input and
 * hands the input and its matches to MatchResults.
 */
using System.Text.RegularExpressions;

namespace DataProvider {
  internal sealed class PatternMatcher {
    private RegexOptions regexOptions = RegexOptions.None;
    private string pattern = "";
    public PatternMatcher(string pattern) : this(pattern, 0) { }
    public PatternMatcher(string pattern, int flags) {
      regexOptions = RegexOptions.None;
      // Bit 1 wins over bit 2, so flags 3 gives Singleline without Multiline, while flags 6 gives
      // Multiline with IgnoreCase.
      if ((flags & 1) == 1) regexOptions |= RegexOptions.Singleline;
      else if ((flags & 2) == 2) regexOptions |= RegexOptions.Multiline;
      if ((flags & 4) == 4) regexOptions |= RegexOptions.IgnoreCase;
      regexOptions |= RegexOptions.CultureInvariant;
      this.pattern = pattern;
    }
    public MatchResults FindMatches(string input) {
      MatchResults results = new MatchResults(input, Regex.Matches(input, pattern, regexOptions)); return results;
    }
  }
}
