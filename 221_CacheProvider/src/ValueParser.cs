/*
 * Parses setting strings into bool, int and long. A null input yields false or 0, and any other
 * input is trimmed first. Text that cannot be parsed raises a ConnectorException with code
 * 'mirorel:StrFormat' that quotes the trimmed or original value.
 */
namespace CacheProvider {
  using System;
  using System.Web;

  internal class ValueParser {
    public static bool ParseBool(String value)
    {
      if (value == null)
      {
        return false;
      }
      else
      {
        value = value.Trim();
        // The accepted forms are '1' and '0', plus 'yes', 'no', 'true' and 'false' in any letter
        // case.
        if (value.Equals("1") || value.ToLower().Equals("yes") || value.ToLower().Equals("true")) return true;
        else if (value.Equals("0") || value.ToLower().Equals("no") || value.ToLower().Equals("false")) return false;
        throw new ConnectorException("mirorel:StrFormat", "Error parsing boolean value [" + value + "]");
      }
    }
    public static int ParseInt(String value)
    {
      if (value == null)
        return 0;
      else
      {
        try { return Int32.Parse(value.Trim());}
        catch (Exception){ throw new ConnectorException("mirorel:StrFormat", "Error parsing integer value [" + value + "]");}
      }
    }
    public static long ParseLong(String value)
    {
      if (value == null)
        return 0;
      else
      {
        try { return Int64.Parse(value.Trim());}
        catch (Exception){ throw new ConnectorException("mirorel:StrFormat", "Error parsing long value [" + value + "]");}
      }
    }
  }
}
