/*
 * Static parsers for setting text. Null gives 0 or false, whitespace is trimmed, and anything
 * unparseable raises gT with code rsb:StrFormat.
 */
using System;

namespace esp220t
{
internal class jXw
{
  public static int a (string value)
  {
    int result;
    if (value == null)
      {
      result = 0;
      return result;
      }

    try
      {
      // int.Parse uses the current culture, so " 42 " gives 42, while "4.2" or an overflowing
      // value becomes a gT.
      result = int.Parse (value.Trim ());
      return result;
      }
    catch (System.Exception)
      {
      throw new gT ("rsb:StrFormat", "Error parsing integer value [" + value + "]");
      }
  }

  public static bool O (string value)
  {
    bool result;
    if (value == null)
      {
      result = false;
      return result;
      }

    value = value.Trim ();
    // The word forms ignore case, so "Yes" is true, and only these six forms are accepted.
    if (value.Equals ("1") || value.ToLower ().Equals ("yes") || value.ToLower ().Equals ("true"))
      {
      result = true;
      return result;
      }

    if (value.Equals ("0") || value.ToLower ().Equals ("no") || value.ToLower ().Equals ("false"))
      {
      result = false;
      return result;
      }

    throw new gT ("rsb:StrFormat", "Error parsing boolean value [" + value + "]");
  }

  public jXw ()
  {
    return;
  }
}
}
