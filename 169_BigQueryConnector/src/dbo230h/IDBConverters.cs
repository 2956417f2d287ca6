/*
 * Parses trimmed configuration strings into int and bool, treating null as 0 or false and throwing
 * PP tagged rsb:StrFormat on anything else.
 */
using System;

namespace dbo230h {
  internal class IDBConverters {
    public static int ToInt(string c) {
      if (c == null)
        return 0;

      try {
        return System.Int32.Parse(c.Trim());
      } catch (Exception) {
        throw new PP("rsb:StrFormat", "Error parsing integer value [" + c + "]");
      }
    }
    public static bool ToBool(string c) {
      if (c == null)
        return false;

      c = c.Trim();

      // Words are matched case-insensitively after trimming, so " Yes " gives true; digits accept
      // only 1 and 0.
      if (c.Equals("1") || c.ToLower().Equals("yes") || c.ToLower().Equals("true"))
        return true;
      else if (c.Equals("0") || c.ToLower().Equals("no") || c.ToLower().Equals("false"))
        return false;

      throw new PP("rsb:StrFormat", "Error parsing boolean value [" + c + "]");
    }
  }
}
