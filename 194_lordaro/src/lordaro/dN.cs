namespace lordaro {
  internal static class dN {
    /// <summary>
    /// True for a null or empty text.
    /// </summary>
    public static bool mo(string value) {
      return string.IsNullOrEmpty(value);
    }
  }
}
