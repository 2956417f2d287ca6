namespace SalesforceConnector {
  internal static class DataUtils {
    /// <summary>
    /// True for a null or empty text.
    /// </summary>
    public static bool sg(string value) {
      return string.IsNullOrEmpty(value);
    }
  }
}
