/*
 * Wraps a regex pattern with option flags and hands out MatchCursor objects over its matches;
 * ReplaceMatch builds a matcher and cursor to replace every match and returns the input unchanged
 * when nothing matches.
 */
namespace DataProvider;

using System;
using System.Text.RegularExpressions;


internal sealed class PatternMatcher
{
  private const int SingleLineFlag = 1;
  private const int MultiLineFlag = 2;
  private const int IgnoreCaseFlag = 4;

  private RegexOptions options = RegexOptions.None;
  private String pattern = "";

  public PatternMatcher (String pattern) : this(pattern, 0) {}
  public PatternMatcher (String pattern, int flags)
  {
    options = RegexOptions.None;
    // Flag 1 wins over flag 2, so with both set only Singleline applies; CultureInvariant is
    // always added.
    if ((flags & SingleLineFlag) == SingleLineFlag)
      options |= RegexOptions.Singleline;
    else if ((flags & MultiLineFlag) == MultiLineFlag)
      options |= RegexOptions.Multiline;

    if ((flags & IgnoreCaseFlag) == IgnoreCaseFlag)
      options |= RegexOptions.IgnoreCase;

    options |= RegexOptions.CultureInvariant;

    this.pattern = pattern;
  }

  public bool IsMatch (String input)
  {
    bool result = Regex.IsMatch(input, pattern, options);
    return result;
  }

  public MatchCursor Matches (String input)
  {
    // The pattern is applied afresh on each call through the static Regex methods.
    MatchCursor cursor = new MatchCursor(input, Regex.Matches(input, pattern, options));
    return cursor;
  }

  public static String ReplaceMatch (String input, String pattern, String replacement)
  {
    PatternMatcher matcher = new PatternMatcher(pattern);
    MatchCursor cursor = matcher.Matches(input);
    string result;
    if (!cursor.HasMatch())
      result = input;
    else
      result = cursor.Replace(replacement);
    return result;
  }
}
