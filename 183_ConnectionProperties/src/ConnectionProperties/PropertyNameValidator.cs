namespace ConnectionProperties {
  /// <summary>
  /// Checks and normal forms of setting names.
  /// </summary>
  internal static class PropertyNameValidator {
    public static bool IsNullOrEmpty(string name) {
      return string.IsNullOrEmpty(name);
    }

    /// <summary>
    /// The name as a settings map looks it up: lower case.
    /// </summary>
    public static string af(string name) {
      return name == null ? null : name.ToLowerInvariant();
    }

    /// <summary>
    /// The name as a settings map stores it: lower case, as "settings:OutputFormat" is compared
    /// with "outputformat".
    /// </summary>
    public static string aO(string name) {
      return af(name);
    }
  }
}
