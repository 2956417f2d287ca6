using System.Globalization;

namespace Util {
  /// <summary>
  /// Fills the numbered placeholders of a message with the given arguments.
  /// </summary>
  internal static class StringUtil {
    public static string Format(string format, params object[] args) {
      return string.Format(CultureInfo.InvariantCulture, format, args);
    }
  }
}
