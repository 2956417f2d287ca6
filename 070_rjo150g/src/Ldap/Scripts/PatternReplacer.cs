/*
 * Holds a regex pattern and options built from integer flags, runs it over input via Match, and
 * the static Replace either returns the input as is or the string that MatchSet builds from the
 * replacement.
 */
using System;

namespace Ldap.Scripts {
  internal sealed class PatternReplacer {    
    public PatternReplacer(String pattern)
        :this(pattern, 0) {
      
    }

    System.Text.RegularExpressions.RegexOptions options = System.Text.RegularExpressions.RegexOptions.None;

    System.String pattern = "";

    public PatternReplacer(String pattern, int flags) {
        options = System.Text.RegularExpressions.RegexOptions.None;

        // Bit 1 wins over bit 2: flags 3 gives Singleline only, never Multiline.
        if ((flags & 1) == 1) {
          options |= System.Text.RegularExpressions.RegexOptions.Singleline;
        } else if ((flags & 2) == 2) {
          options |= System.Text.RegularExpressions.RegexOptions.Multiline;
        }

        // Bit 4 is independent, so flags 5 yields Singleline plus IgnoreCase.
        if ((flags & 4) == 4) {
          options |= System.Text.RegularExpressions.RegexOptions.IgnoreCase;
        }

        // CultureInvariant is added for every flag value.
        options |= System.Text.RegularExpressions.RegexOptions.CultureInvariant;
        this.pattern = pattern;
    }

    public MatchSet Match(String input) {
        MatchSet matches = new MatchSet(input, System.Text.RegularExpressions.Regex.Matches(input, pattern, options));
        return matches;
    }


    public static System.String Replace(String input, String pattern,  String replacement) {
      // Flags 0 leaves only CultureInvariant set.
      PatternReplacer replacer =  new PatternReplacer(pattern, 0);
      MatchSet matches = replacer.Match(input);

      String result;

      if (!matches.X()) {
        result = input;
      } else {
        result = matches.U(replacement);
      }
      return result;
    }
  }
}
