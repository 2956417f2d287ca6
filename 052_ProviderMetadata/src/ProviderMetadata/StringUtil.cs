using System.Globalization;

namespace ProviderMetadata {
  /// <summary>
  /// Fills the numbered placeholders of a message with the given arguments.
  /// </summary>
  internal static class StringUtil {
    public static string e(string format, params object[] args) {
      return string.Format(CultureInfo.InvariantCulture, format, args);
    }
  }
}
