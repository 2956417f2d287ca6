using System.Text.RegularExpressions;
using System;

namespace DataProvider;


/// <summary>
/// Walks a MatchCollection and keeps the bounds of the current and previous match, so the text
/// between matches can be copied.
/// </summary>
internal sealed class MatchCursor
{
  private MatchCollection matches = null;
  private int index = 0;
  private Match current = null;
  private int matchStart = 0;
  private int matchEnd = 0;
  private int previousEnd = 0;
  private bool hasMatch = false;
  private string input = "";

  public MatchCursor (string input, MatchCollection matches)
  {
    this.input = input;
    this.matches = matches;
    this.Reset();
  }

  /**
   * Gets a value indicating whether the last match succeeded.
   */
  public bool HasMatch ()
  {
    bool result = hasMatch;
    return result;
  }

  /**
   * Gets the next match in the sequence.  Multiple calls return sequential
   * matches.
   */
  public bool MoveNext ()
  {
    bool result = false;
    if (matches != null)
    {
      result = index < matches.Count;
      if (result)
      {
        current = matches[index++];
        // previousEnd becomes the end of the prior match, so GetTextBeforeMatch returns only the
        // gap since that match.
        previousEnd = matchEnd;
        matchStart = current.Index;
        matchEnd = matchStart + current.Length;
      }
      else
      {
        current = null;
      }
    }
    return result;
  }

  /**
   * Gets a value indicating whether the group is empty or null.
   */
  public bool IsGroupEmpty (int group)
  {
    string value = GetGroupValue(group);
    bool result = value == null || value.Length == 0;
    return result;
  }

  /**
   * Gets the specified group's value.
   */
  public string GetGroupValue (int group)
  {
    // Throws if no match is current, such as after MoveNext returns false.
    string value = current.Groups[group].Value;
    return value;
  }

  /**
   * Reset the collection to the beginning.
   */
  public void Reset ()
  {
    index = 0;
    current = null;
    matchStart = 0;
    matchEnd = 0;
    previousEnd = 0;
    // Moves to the first match at once, so hasMatch tells whether the collection has any match at
    // all.
    hasMatch = MoveNext();
  }

  /**
   * Gets the string before the last match.
   */
  public string GetTextBeforeMatch ()
  {
    string text = input.Substring(previousEnd, matchStart - previousEnd);
    return text;
  }

  /**
   * Builds a replacement string.
   * @param builder The builder where the results accumulate.
   * @param replacement The replacement string.  "$n" and similar patterns expand
   * to match groups.
   */
  public void AppendReplacement (TextBuilder2 builder, string replacement)
  {
    builder.byu(current.Result(replacement));
  }
  /**
   * Gets the string after the last match.
   */
  public string GetTextAfterMatch ()
  {
    string text = input.Substring(matchEnd);
    return text;
  }

  /**
   * A convenience method that expands a replacement string for all
   * matches and appends the result to the builder.
   * @param builder The builder where the results accumulate.
   * @param replacement The replacement string.  "$n" and similar patterns expand
   * to match groups.
   */
  public void AppendAllReplacements (TextBuilder2 builder, string replacement)
  {
    // Needs at least one match, since the do loop uses the current match before checking. The
    // final Reset leaves the cursor back on the first match.
    Reset();
    do
    {
      builder.byu(GetTextBeforeMatch());
      AppendReplacement(builder, replacement);
    } while (MoveNext());
    builder.byu(GetTextAfterMatch());
    Reset();
  }

  /**
   * A convenience method that expands a replacement string for all
   * matches and returns the result.
   * @param replacement The replacement string.  "$n" and similar patterns expand
   * to match groups.
   */
  public string Replace (string replacement)
  {
    if (!hasMatch)
    {
      return input;
    }
    TextBuilder2 builder = new TextBuilder2();
    AppendAllReplacements(builder, replacement);
    string result = builder.d();
    return result;
  }
}
