using System.Globalization;

namespace ruo240C {
  /// <summary>
  /// Fills the numbered placeholders of a message with the given arguments.
  /// </summary>
  internal static class qa {
    public static string t(string format, params object[] args) {
      return string.Format(CultureInfo.InvariantCulture, format, args);
    }
  }
}
