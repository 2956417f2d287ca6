using System;
using System.Globalization;

namespace reo150R {
  /// <summary>
  /// Formats the provider's messages; the English text is used as written.
  /// </summary>
  internal static class MessageFormatter {
    public static string d(string format, object[] args) {
      return string.Format(CultureInfo.CurrentCulture, format, args);
    }
  }
}
