/*
 * Wraps a regex pattern with options decoded from an integer flag set, runs it over input strings
 * and hands the matches to pGk.
 */
using System.Text.RegularExpressions;

namespace rso200I
{
  internal sealed class RegexPattern
  {
    public RegexPattern(string p) : this(p, 0)
    {

    }

    private RegexOptions options = RegexOptions.None;
    private string pattern = "";

    public RegexPattern(string p, int option)
    {
      options = RegexOptions.None;
      // Bits 1 and 2 exclude each other: option 3 yields Singleline only, because Multiline is
      // checked only when bit 1 is clear.
      if ((option & 1) == 1)
      {
        options = options | RegexOptions.Singleline;
      }
      else if ((option & 2) == 2)
      {
        options = options | RegexOptions.Multiline;
      }
      if ((option & 4) == 4)
      {
        options = options | RegexOptions.IgnoreCase;
      }
      options = options | RegexOptions.CultureInvariant;
      pattern = p;
    }

    public pGk Matches(string s)
    {
      pGk line = new pGk(s, Regex.Matches(s, pattern, options));
      return line;
    }

    public static string Replace(string p, string sc, string sl)
    {
      var regex = new RegexPattern(sc);
      var match = regex.Matches(p);
      // When Y() is false, p is returned unchanged.
      return match.Y() ? match.j(sl) : p;
    }
  }
}
