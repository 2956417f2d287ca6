/*
 * Parses trimmed text into int or bool values and turns bad input into a CoreException that quotes
 * the text.
 */
namespace EvdeFen.Ddo.DynamicsNA {
  using System;
  using EvdeFen.Ddo.DynamicsNA.Utilities;

  class ValueParser {
    public static int ParseInt(string value) {
      // A null value yields 0; any parse failure, including overflow such as 2147483648, throws.
      if (value == null) {
        return 0;
      }
      try {
        return int.Parse(value.Trim());
      }
      catch (Exception) {
        throw new CoreException("rsb:StrFormat", "Error parsing integer value [" + value + "]");
      }
    }

    public static bool ParseBool(string value) {
      // null is false; 1, yes and true are true and 0, no and false are false, the words in any
      // case; anything else throws.
      if (value == null) {
        return false;
      }
      value = value.Trim();
      if (value.Equals("1") || value.ToLower().Equals("yes") || value.ToLower().Equals("true")) {
        return true;
      }
      if (value.Equals("0") || value.ToLower().Equals("no") || value.ToLower().Equals("false")) {
        return false;
      }
      throw new CoreException("rsb:StrFormat", "Error parsing boolean value [" + value + "]");
    }
  }
}
