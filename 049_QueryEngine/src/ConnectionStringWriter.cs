/*
 * Builds a connection string from key/value pairs separated by ';', escaping keys and quoting
 * values in the forms ConnectionStringParser reads.
 */
using System.Text.RegularExpressions;

namespace QueryEngine
{
  internal class ConnectionStringWriter
  {
    private TextBuilder csb = new TextBuilder();
    /// <summary>
    /// Values matching this pattern contain no quotes, '=', ';', whitespace or control characters,
    /// so they can be written bare.
    /// </summary>
    private static Regex plainValuePattern = new Regex("^[^\"\'=;\\s\\p{Cc}]*$", RegexOptions.Compiled);
    public ConnectionStringWriter() { }

    public void AddKeyValue(string key, string value) 
    {
      appendPair(csb, key, value);
    }

    public string ToConnectionString()
    {
      return csb.ToString();      
    }

    private static void appendPair(TextBuilder stringBuilder, string str, string str2)
    {
      if (str == null)
      {
        return;
      }
      if (stringBuilder.k() > 0 && stringBuilder.B(stringBuilder.k() - 1) != ';')
      {
        stringBuilder.NV(";");
      }
      // Doubles '=' because the parser reads '==' in a key as one '='.
      stringBuilder.NV(str.Replace("=", "=="));
      stringBuilder.NV("=");
      // A null value writes just 'key='.
      if (str2 != null)
      {
        if (ConnectionStringWriter.plainValuePattern.IsMatch(str2))
        {
          stringBuilder.NV(((str2.Equals("")) ? "''" : str2));
          return;
        }
        // A value with '"' but no '\'' is single-quoted unchanged, so a"b becomes 'a"b'; any other
        // value is double-quoted with '"' doubled.
        if (str2.IndexOf('"') > -1 && str2.IndexOf('\'') == -1)
        {
          stringBuilder.NV('\'');
          stringBuilder.NV(str2);
          stringBuilder.NV('\'');
          return;
        }
        stringBuilder.NV('"');
        stringBuilder.NV(str2.Replace("\"", "\"\""));
        stringBuilder.NV('"');
      }
    }
  }
}
