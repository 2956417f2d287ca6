/*
 * Builds regex options from an integer flag set and runs the stored pattern over input to get a
 * RegexMatchSet. The static Replace uses a replacer with flags 0: if T() on the matches is false
 * it returns the input unchanged, otherwise L(replacement).
 */
using System.Text.RegularExpressions;

namespace App.Files {
  internal sealed class RegexReplacer {
    public RegexReplacer(string pattern) : this(pattern, 0) {}
    private RegexOptions options = RegexOptions.None;
    private string pattern = "";
    public RegexReplacer(string pattern, int flags) {
      options = RegexOptions.None;
      // Bit 1 takes precedence over bit 2, so flags 3 gives Singleline alone and never both.
      if ((flags & 1) == 1)
        options |= RegexOptions.Singleline;
      else if ((flags & 2) == 2)
        options |= RegexOptions.Multiline;
      if ((flags & 4) == 4)
        options |= RegexOptions.IgnoreCase;

      options |= RegexOptions.CultureInvariant;

      this.pattern = pattern;
    }
    public RegexMatchSet Matches(string input) {
      RegexMatchSet matches = new RegexMatchSet(input, Regex.Matches(input, pattern, options));

      return matches;
    }
    public static string Replace(string input, string pattern, string replacement) {
      RegexReplacer replacer = new RegexReplacer(pattern);
      RegexMatchSet matches = replacer.Matches(input);
      string result;

      if (!matches.T())
        result = input;
      else
        result = matches.L(replacement);

      return result;
    }
  }
}
