/*
 * Converts strings to int, long and bool. Null gives 0 or false, and other input is trimmed first.
 * Anything that does not parse throws MetadataException with code rsb:StrFormat and the value in
 * the message.
 */
using System;

namespace QueryEngine {
internal class ValueParser {
public static int ParseInt(string value) {
  int result = default(int);
  bool isNull = default(bool);
  isNull = value  == null;
  if (isNull) {
  result = 0;
  } else {
  try
  {
  // Overflow also throws inside int.Parse, so "3000000000" ends in the same MetadataException as a
  // non-numeric value.
  result = int.Parse(value.Trim());
  }
  catch (Exception)
  {
  throw new MetadataException("rsb:StrFormat", "Error parsing integer value [" + value + "]");
  }
  }

  return  result;
}

public static long ParseLong(string value) {
  long result = default(long);
  bool isNull = default(bool);
  isNull = value  == null;
  if (isNull) {
  result = 0;
  } else {
  try
  {
  result = long.Parse(value.Trim());
  }
  catch (Exception)
  {
  throw new MetadataException("rsb:StrFormat", "Error parsing long value [" + value + "]");
  }
  }

  return  result;
}

public static bool ParseBool(string value) {
  bool result = default(bool);
  bool matches = default(bool);
  matches = value  == null;
  if (matches) {
  result = false;
  } else {
  value = value.Trim();
  // 1, and yes or true in any letter case, give true, while 0, no and false give false; " Yes "
  // gives true after trimming, and "" or "2" throws.
  matches = value.Equals("1") || value.ToLower().Equals("yes") || value.ToLower().Equals("true");
  if (matches) {
  result = true;
  } else {
  matches = value.Equals("0") || value.ToLower().Equals("no") || value.ToLower().Equals("false");
  if (matches) {
  result = false;
  } else {
  throw new MetadataException("rsb:StrFormat", "Error parsing boolean value [" + value + "]");
  }
  }
  }

  return  result;
}
}
}
