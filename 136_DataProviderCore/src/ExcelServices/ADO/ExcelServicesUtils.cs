/*
 * Strict parsers for connection values: null gives 0 or false, surrounding spaces are trimmed, and
 * text that does not parse raises a QueryResultException instead of falling back to a default.
 */
using System;

namespace ExcelServices.ADO
{
  using MelmeTro;
  internal class ExcelServicesUtils
  {
    public static int ParseInt(String s) {
      if (s == null)
        return 0;
      try {
        return int.Parse(s.Trim());
      } catch (Exception) {
        throw new QueryResultException("rsb:StrFormat", "Error parsing integer value [" + s + "]");
      }
    }

    public static long ParseLong(String s) {
      if (s == null)
        return 0L;
      try {
        return long.Parse(s.Trim());
      } catch (Exception) {
        throw new QueryResultException("rsb:StrFormat", "Error parsing long value [" + s + "]");
      }
    }

    public static bool ParseBool(String s) {
      if (s == null)
        return false;
      s = s.Trim();
      // Words match in any case, and digits only as 1 or 0, so " Yes " is true while "2" throws.
      if (s.Equals("1") || s.ToLower().Equals("yes") || s.ToLower().Equals("true"))
        return true;
      if (s.Equals("0") || s.ToLower().Equals("no") || s.ToLower().Equals("false"))
        return false;
      throw new QueryResultException("rsb:StrFormat", "Error parsing boolean value [" + s + "]");
    }
  }
}
