/*
 * Wraps .NET regex matching: the constructor turns integer flag bits into RegexOptions and stores
 * the pattern, MatchInput runs Regex.Matches with them and wraps the matches with the input in a
 * MatchResult, and ReplaceMatches chains both with flags 0.
 */
using System.Text.RegularExpressions; 
namespace TwitterConnector { 
  internal sealed class PatternMatcher { 
    public PatternMatcher(string pattern) : this(pattern, 0) { } 

    public PatternMatcher(string pattern, int flags) { 
      options = RegexOptions.None; 
      // Bit 1 selects Singleline and wins over bit 2, which adds Multiline only when bit 1 is
      // clear, so flags 3 yields Singleline alone.
      bool notSet = !((flags & 1) == 1); 
      if (!notSet) { 
        options |= RegexOptions.Singleline; 
      } else { 
        notSet = !((flags & 2) == 2); 
        if (!notSet) { 
          options |= RegexOptions.Multiline; 
        } 
      } 
      notSet = !((flags & 4) == 4); 
      if (!notSet) { 
        options |= RegexOptions.IgnoreCase; 
      } 
      // CultureInvariant is added whatever the flags.
      options |= RegexOptions.CultureInvariant; 
      this.pattern = pattern; 
    } 

    public MatchResult MatchInput(string input) { 
      MatchResult result = new MatchResult(input, Regex.Matches(input, this.pattern, options)); 
      return result; 
    } 

    public static string ReplaceMatches(string input, string pattern, string replacement) { 
      PatternMatcher matcher = new PatternMatcher(pattern, 0); 
      MatchResult matchResult = matcher.MatchInput(input); 
      string result; 
      bool hasMatches = matchResult.W(); 
      // When W returns false the input comes back unchanged and T is never called.
      if (!hasMatches) { 
        result = input; 
      } else { 
        result = matchResult.T(replacement); 
      } 
      return result; 
    } 

    private RegexOptions options = RegexOptions.None; 

    private string pattern = ""; 
  } 
} 
