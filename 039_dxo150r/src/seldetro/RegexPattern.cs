/*
 * Stores a regex pattern with options decoded from an integer bit mask, and runs it against input
 * strings. Options are fixed in the constructor, so repeated Match calls share them.
 */
using System.Text.RegularExpressions;

namespace seldetro
{
  internal sealed class RegexPattern
  {
    private RegexOptions options = RegexOptions.None;

    private string pattern = "";

    public RegexPattern(string pattern)
      : this(pattern, 0)
    {
    }

    public RegexPattern(string pattern, int flags)
    {
      options = RegexOptions.None;
      // Bit 1 selects Singleline, and bit 2 (Multiline) is only checked when bit 1 is clear, so
      // flags 3 yields Singleline alone.
      bool isSet = (flags & 1) == 1;
      if (isSet)
      {
        options |= RegexOptions.Singleline;
      }
      else
      {
        isSet = (flags & 2) == 2;
        if (isSet)
        {
          options |= RegexOptions.Multiline;
        }
      }
      // Bit 4 adds IgnoreCase independently, so flags 5 gives Singleline plus IgnoreCase.
      isSet = (flags & 4) == 4;
      if (isSet)
      {
        options |= RegexOptions.IgnoreCase;
      }
      // CultureInvariant is added for every flags value, including 0.
      options |= RegexOptions.CultureInvariant;
      this.pattern = pattern;
    }

    public mKl Match(string input)
    {
      // The mKl gets both the input and every match of the pattern in it.
      mKl result = new mKl(input, System.Text.RegularExpressions.Regex.Matches(input, pattern, options));
      return result;
    }
  }
}
