/*
 * Parses text into int and bool values, returning 0 or false for null and throwing
 * ConnectorException when the text cannot be read.
 */
using System;

namespace App.Interop
{
  internal class ValueParser {
    public static int ParseInt(string value) {
      if (value == null) return 0;
      try {
        return int.Parse(value.Trim());
      } catch (Exception) {
        throw new ConnectorException("rsb:StrFormat", "Error parsing integer value [" + value + "]");
      }
    }
    public static bool ParseBool(string value) {
      if (value == null) return false;
      value = value.Trim();
      // The text is trimmed first. It accepts 1, yes or true and 0, no or false, with the words
      // matched case-insensitively; anything else throws.
      if (value.Equals("1") || value.ToLower().Equals("yes") || value.ToLower().Equals("true")) {
        return true;
      } else if (value.Equals("0") || value.ToLower().Equals("no") || value.ToLower().Equals("false")) {
        return false;
      } else {
        throw new ConnectorException("rsb:StrFormat", "Error parsing boolean value [" + value + "]");
      }
    }
  }
}
