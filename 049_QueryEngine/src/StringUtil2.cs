namespace QueryEngine
{
  internal static class StringUtil2
  {
    /// <summary>
    /// The text of the buffer from start up to, not including, end.
    /// </summary>
    public static string t(TextBuilder text, int start, int end)
    {
      return text.ToString().Substring(start, end - start);
    }
  }
}
