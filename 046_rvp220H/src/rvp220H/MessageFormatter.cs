using System.Globalization;

namespace rvp220H {
  /// <summary>
  /// Fills the numbered placeholders of a message with the given arguments.
  /// </summary>
  internal static class MessageFormatter {
    public static string F(string format, params object[] args) {
      return string.Format(CultureInfo.InvariantCulture, format, args);
    }
  }
}
