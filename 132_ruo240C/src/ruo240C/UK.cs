namespace ruo240C {
  internal static class UK {
    /// <summary>
    /// True for a null or empty text.
    /// </summary>
    public static bool Eq(string value) {
      return string.IsNullOrEmpty(value);
    }
  }
}
