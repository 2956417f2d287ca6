/*
 * Stores a regex pattern with options decoded from an integer flags value, then matches it against
 * input text and returns the matches with that input as a MatchSet.
 */
namespace App.Labels {
  internal sealed class PatternSearch {
    public PatternSearch(string pattern) :this(pattern, 0) {
    }
    private System.Text.RegularExpressions.RegexOptions options = System.Text.RegularExpressions.RegexOptions.None;
    private string searchPattern = "";
    public PatternSearch(string pattern, int flags) {
      options = System.Text.RegularExpressions.RegexOptions.None;
      // Bit 1 selects Singleline and wins over bit 2, so flags 3 gives Singleline without
      // Multiline.
      bool isSet = (flags &1) == 1;
      if (isSet) {
        options |= System.Text.RegularExpressions.RegexOptions.Singleline;
      } else {
        isSet = (flags &2) == 2;
        if (isSet) {
          options |= System.Text.RegularExpressions.RegexOptions.Multiline;
        }
      }

      isSet = (flags &4) == 4;
      if (isSet) {
        options |= System.Text.RegularExpressions.RegexOptions.IgnoreCase;
      }

      options |= System.Text.RegularExpressions.RegexOptions.CultureInvariant;
      searchPattern = pattern;
    }

    public MatchSet Search(string input) {
      // An invalid pattern throws here, not in the constructor.
      MatchSet result = new MatchSet(input, System.Text.RegularExpressions.Regex.Matches(input, searchPattern, options));
      return result;
    }
  }
}
