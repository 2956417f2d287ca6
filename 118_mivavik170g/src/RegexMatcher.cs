/*
 * Translates integer flag bits into regex options and wraps all matches of the stored pattern,
 * with their input, in a CLm.
 */
using System.Text.RegularExpressions;

namespace mivavik170g {
  sealed class RegexMatcher {
    public RegexMatcher(string pattern) : this(pattern, 0) { }
    RegexOptions options = RegexOptions.None; string patternText = "";
    public RegexMatcher(string pattern, int flags) {
      options = RegexOptions.None;
      // Bit 1 takes precedence over bit 2, so flags 3 yield Singleline only.
      if ((flags & 1) == 1) options |= RegexOptions.Singleline;
      else if ((flags & 2) == 2) options |= RegexOptions.Multiline;
      if ((flags & 4) == 4) options |= RegexOptions.IgnoreCase;
      options |= RegexOptions.CultureInvariant;
      patternText = pattern;
    }
    public CLm Matches(string input) {
      CLm r = new CLm(input, Regex.Matches(input, patternText, options));
      return r;
    }
  }
}
