/*
 * Turns a bit-flag integer into regex options, then runs that pattern over each input and wraps
 * the results with the input in a PatternMatches.
 */
namespace FileWriters
{
  internal sealed class RegexMatcher
  {
    System.Text.RegularExpressions.RegexOptions options =
      System.Text.RegularExpressions.RegexOptions.None;

    string pattern = "";

    public RegexMatcher(string pattern)
        : this(pattern, 0) // Call other constructor.
    {

    }

    public RegexMatcher(string pattern, int flags)
    {
      options = System.Text.RegularExpressions.RegexOptions.None;

      // Flag 1 wins over flag 2: flags 3 yields Singleline without Multiline.
      if ((flags & 1) == 1)
      {
        options |= System.Text.RegularExpressions.RegexOptions.Singleline;
      }

      else if ((flags & 2) == 2)
      {
        options |= System.Text.RegularExpressions.RegexOptions.Multiline;
      }

      if ((flags & 4) == 4)
      {
        options |= System.Text.RegularExpressions.RegexOptions.IgnoreCase;
      }
 
      // Added whatever the flags are, so case-insensitive matching does not depend on the current
      // culture.
      options |= System.Text.RegularExpressions.RegexOptions.CultureInvariant;

      this.pattern = pattern;

    }

    public PatternMatches Matches(string input)
    {

      PatternMatches matches = new PatternMatches(input, System.Text.RegularExpressions.Regex.Matches(input, pattern, options));

      return matches;

    }

  }

}
