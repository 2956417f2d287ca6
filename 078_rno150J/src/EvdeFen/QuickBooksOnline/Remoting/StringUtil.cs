using System;
using System.Collections.Generic;

namespace EvdeFen.QuickBooksOnline.Remoting {
  internal static class StringUtil {
    /// <summary>
    /// Splits text at each separator; with trim set, each part is trimmed and empty parts are dropped.
    /// </summary>
    public static string[] Split(string text, bool trim, string separator) {
      List<string> parts = new List<string>();
      foreach (string part in text.Split(new string[] { separator }, StringSplitOptions.None)) {
        if (!trim) {
          parts.Add(part);
        } else if (part.Trim().Length > 0) {
          parts.Add(part.Trim());
        }
      }
      return parts.ToArray();
    }
  }
}
