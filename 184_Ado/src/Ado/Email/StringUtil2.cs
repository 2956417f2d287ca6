namespace Ado.Email {
  /// <summary>
  /// Checks and normal forms of setting names.
  /// </summary>
  internal static class StringUtil2 {
    public static bool IsNullOrEmpty(string text) {
      return string.IsNullOrEmpty(text);
    }

    /// <summary>
    /// A setting name in the lower-case form a settings store looks it up by.
    /// </summary>
    public static string DH(string name) {
      return name == null ? null : name.ToLowerInvariant();
    }

    /// <summary>
    /// A setting name in the lower-case form a settings store holds it under.
    /// </summary>
    public static string DJ(string name) {
      return DH(name);
    }
  }
}
