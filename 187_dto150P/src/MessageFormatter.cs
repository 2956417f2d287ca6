using System;
using System.Globalization;

namespace dto150P {
  /// <summary>
  /// Formats the provider's messages; the English text is used as written.
  /// </summary>
  internal static class MessageFormatter {
    public static string s(string format, object[] args) {
      return string.Format(CultureInfo.CurrentCulture, format, args);
    }
  }
}
