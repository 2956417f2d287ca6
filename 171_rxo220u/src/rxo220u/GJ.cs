using System.Globalization;

namespace rxo220u {
  /// <summary>
  /// Fills the numbered placeholders of a message with the given arguments.
  /// </summary>
  internal static class GJ {
    public static string i(string format, params object[] args) {
      return string.Format(CultureInfo.InvariantCulture, format, args);
    }
  }
}
