/*
 * Wraps a regular-expression pattern with options built from a bit-flag integer and runs it over
 * input strings, handing the matches to RegexMatchResult; ReplaceIfMatch chains construction and
 * matching with default flags.
 */
using System.Text.RegularExpressions;

namespace FileOps
{
  internal sealed class PatternReplacer
  {
    public PatternReplacer(string pattern) : this(pattern, 0)
    {
      
    }

    public PatternReplacer(string pattern, int flags)
    {
      this.options = RegexOptions.None;
      // Bit 1 takes precedence over bit 2, so flags 3 gives Singleline without Multiline.
      bool isSet = (flags & 1) == 1;
      if (isSet)
      {
        this.options |= RegexOptions.Singleline;
      }
      else
      {
        isSet = (flags & 2) == 2;
        if (isSet)
        {
          this.options |= RegexOptions.Multiline;
        }
      }
      isSet = (flags & 4) == 4;
      if (isSet)
      {
        this.options |= RegexOptions.IgnoreCase;
      }
      // Added for every flags value, including 0.
      this.options |= RegexOptions.CultureInvariant;
      this.pattern = pattern;
    }

    public RegexMatchResult Matches(string input)
    {
      RegexMatchResult rgroup = new RegexMatchResult(input, Regex.Matches(input, this.pattern, this.options));
      return rgroup;
    }

    public static string ReplaceIfMatch(string input, string pattern, string replacement)
    {
      // Flags 0 means matching is case-sensitive with only CultureInvariant set.
      RegexMatchResult rgroup = new PatternReplacer(pattern, 0).Matches(input);
      string result;
      bool noMatch = !rgroup.H();
      if (noMatch)
      {
        result = input;
      }
      else
      {
        result = rgroup.j(replacement);
      }
      return result;
    }

    private RegexOptions options = RegexOptions.None;

    private string pattern = "";
  }
}
