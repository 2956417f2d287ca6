namespace QueryEngine
{
  internal static class StringUtil
  {
    /// <summary>
    /// The normalized (lower-case, culture-independent) form of a name; null stays null.
    /// </summary>
    public static string ck(string name)
    {
      return name == null ? null : name.ToLowerInvariant();
    }
  }
}
