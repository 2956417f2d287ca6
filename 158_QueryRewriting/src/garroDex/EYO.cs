/*
 * Converts text settings to int and bool: e trims and parses an integer, and h accepts 1, yes or
 * true and 0, no or false. A null input gives 0 or false, and any other text throws il tagged
 * "rsb:StrFormat" with the input in the message.
 */
using System;

namespace garroDex
{
  internal class EYO
  {
    public static int e(string text)
    {
      int result;

      if (text == null)
      {
        result = 0;
      }
      else
      {
        try
        {
          result = int.Parse(text.Trim());
        }
        catch (System.Exception)
        {
          throw new il("rsb:StrFormat", "Error parsing integer value [" + text + "]");
        }
      }

      return result;
    }

    public static bool h(string text)
    {
      bool result;

      if (text == null)
      {
        result = false;
      }
      else
      {
        text = text.Trim();

        // "yes" and "true" match in any letter case because of ToLower, while "1" and "0" must
        // match exactly, so " TRUE " gives true.
        if (text.Equals("1") || text.ToLower().Equals("yes") || text.ToLower().Equals("true"))
        {
          result = true;
        }
        else if (text.Equals("0") || text.ToLower().Equals("no") || text.ToLower().Equals("false"))
        {
          result = false;
        }
        else
        {
          throw new il("rsb:StrFormat", "Error parsing boolean value [" + text + "]");
        }
      }

      return result;
    }
  }
}
