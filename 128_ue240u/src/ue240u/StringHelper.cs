namespace ue240u {
  internal static class StringHelper {
    /// <summary>
    /// True for a null or empty text.
    /// </summary>
    public static bool IsNullOrEmpty(string value) {
      return string.IsNullOrEmpty(value);
    }
  }
}
