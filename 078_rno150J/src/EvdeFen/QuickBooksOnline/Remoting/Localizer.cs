using System;

namespace EvdeFen.QuickBooksOnline.Remoting {
  /// <summary>
  /// Formats the builder's messages; {0}... are replaced by the arguments.
  /// </summary>
  internal static class Localizer {
    public static string Format(string format, params object[] args) {
      return string.Format(format, args);
    }
  }
}
