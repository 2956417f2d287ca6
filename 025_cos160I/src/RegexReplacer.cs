/*
 * Builds regex options from an integer flag mask, matches the stored pattern against input to get
 * a MatchResult, and offers a static helper that matches with no flags and returns the input or
 * Y's output.
 */
using System.Text.RegularExpressions;

internal sealed class RegexReplacer
{
   public RegexReplacer(string pattern) : this(pattern, 0)
   {
   }

   private RegexOptions options = RegexOptions.None;

   private string pattern = "";

   public RegexReplacer(string pattern, int flags)
   {
      options = RegexOptions.None;
      // Bit 1 selects Singleline; bit 2 is read only when bit 1 is clear, so flags 3 gives
      // Singleline alone, while flags 6 gives Multiline with IgnoreCase.
      bool notSet = !((flags & 1) == 1);
      if (!notSet)
      {
	 options |= RegexOptions.Singleline;
      }
      else
      {
	 notSet = !((flags & 2) == 2);
	 if (!notSet)
	 {
	    options |= RegexOptions.Multiline;
	 }
      }

      notSet = !((flags & 4) == 4);
      if (!notSet)
      {
	 options |= RegexOptions.IgnoreCase;
      }

      // CultureInvariant is added for every flags value, including 0.
      options |= RegexOptions.CultureInvariant;
      this.pattern = pattern;
   }

   public MatchResult Match(string input)
   {
      MatchResult result = new MatchResult(input, Regex.Matches(input, pattern, options));
      return result;
   }

   public static string ReplaceIfMatch(string input, string pattern, string replacement)
   {
      RegexReplacer replacer = new RegexReplacer(pattern, 0);
      MatchResult matchResult = replacer.Match(input);
      string output;
      bool matched = matchResult.E();
      // When E() is false the input is returned unchanged.
      if (!matched)
      {
	 output = input;
      }
      else
      {
	 output = matchResult.Y(replacement);
      }

      return output;
   }
}
