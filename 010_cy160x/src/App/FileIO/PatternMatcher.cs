/*
 * Turns integer flag bits into regex options at construction, then on each Find matches the stored
 * pattern against the input and wraps the input and its matches in a MatchSet.
 */
using System.Text.RegularExpressions;

namespace App.FileIO {
  internal sealed class PatternMatcher {
    public PatternMatcher(string pattern) : this(pattern, 0) {
    }

    private RegexOptions options = RegexOptions.None;

    private string pattern = "";

    public PatternMatcher(string pattern, int flags) {
      options = RegexOptions.None;

      var isSet = (flags & 1) == 1;
      if (isSet) {
        this.options |= RegexOptions.Singleline;
      } else {
        // Bit 2 is checked only when bit 1 is clear, so flags 3 gives Singleline without
        // Multiline.
        isSet = (flags & 2) == 2;
        if (isSet) {
          this.options |= RegexOptions.Multiline;
        }
      }
      isSet = (flags & 4) == 4;
      if (isSet) {
        this.options |= RegexOptions.IgnoreCase;
      }
      this.options |= RegexOptions.CultureInvariant;
      this.pattern = pattern;
    }

    public MatchSet Find(string input) {
      var result = new MatchSet(input, Regex.Matches(input, this.pattern, this.options));
      return result;
    }
  }
}
