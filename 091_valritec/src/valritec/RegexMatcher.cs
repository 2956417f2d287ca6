/*
 * Wraps .NET regex matching: a constructor turns an integer flag mask into RegexOptions once, and
 * Match runs the stored pattern over an input, handing the input and all its matches to AkZ.
 */
using System.Text.RegularExpressions;
#pragma warning disable 0
namespace valritec
{
  internal sealed class RegexMatcher
  {
    public RegexMatcher(string pattern) : this(pattern, 0)
    {
    }

    public RegexMatcher(string pattern, int flags)
    {
      _options = RegexOptions.None;
      // Bit 1 takes precedence over bit 2, so flags 3 yields Singleline only, never Multiline.
      if ((flags & 1) == 1)
        _options |= RegexOptions.Singleline;
      else if ((flags & 2) == 2)
        _options |= RegexOptions.Multiline;
      if ((flags & 4) == 4)
        _options |= RegexOptions.IgnoreCase;
      // Added regardless of flags, so case-insensitive matching does not vary with the current
      // culture.
      _options |= RegexOptions.CultureInvariant;
      _pattern = pattern;
    }

    public AkZ Match(string input)
    {
      AkZ result = new AkZ(input, Regex.Matches(input, _pattern, _options));
      return result;
    }

    private RegexOptions _options = RegexOptions.None;
    private string _pattern = "";
  } // RegexMatcher

} // valritec

#pragma warning restore 0
