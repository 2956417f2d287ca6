/*
 * Rewrites the attribute value as an SQL string expression. Runs of ordinary characters become
 * literals. Each carriage return, line feed, tab, single quote or semicolon becomes a
 * character-code term. All parts are joined with "+" for SQL or "||" for SQLite, and a second
 * parameter "false" leaves the literals unquoted. The connType field carries the dialect from sQ
 * to GetHexValue, so sQ must set it before the loop.
 */
namespace bs160q 
{ 
  using System;
  internal class LiS : LBc, Ze
  {
    public String fx() {
    String val = "<rsb:info title='[rss:attr | sqlescape()]' desc='Converts the attribute " +
    "value to an SQL-escaped, single-line string.'><ns prefix=String         name=http://www.melmetro.com/formatters/string />" +
    "<input name='dbtype' desc='The database type to encode. " +
    "The allowed values are SQL or SQLite. Default is SQL.' default='SQL' values='SQL,SQLite' /><output desc='An SQL-escaped version of the attribute " +
    "value.'/></rsb:info>";
    return val;
  }

    /// <summary>
    /// Instance field, set again from the first parameter on each call.
    /// </summary>
    private int connType = 0;
      /// <summary>
      /// Hex digit for each 4-bit value, used by the SQLite form.
      /// </summary>
      private static char[] hex_value = {'0', '1', '2', '3', '4', '5',
                                     '6', '7', '8', '9', 'A', 'B',
                                     'C', 'D', 'E', 'F'};
    public override String sQ(String attr, String[] parms)
    {
      // Reset on every call, so a previous SQLite call does not carry over.
      connType = 0;
      if(parms != null && parms.Length > 0)
      {
        // Any first parameter other than "sqlite" gives SQL.
        if(parms[0].ToLower().Equals("sqlite"))
          connType = 1;
      }
      bool quoted = true;
      if(parms != null && parms.Length > 1)
      {
        if(parms[1].ToLower().Equals("false"))
        {
          quoted = false;
        }
      }

      // Empty input gives an empty quoted literal, or nothing when unquoted.
      if(attr.Length == 0)
      {
        return quoted ? "''" : "";
      }

      String concat = "";
      switch(connType)
      {
        case 0:
          concat = "+";
          break;
        case 1:
          concat = "||";
          break;
        default:
          break;
 
      }

      String text = "";
      // True while a literal run is open and still needs its closing quote.
      bool quote = false;
      for(int i = 0; i < attr.Length; i++)
      {
        char C = attr[i];
        switch(C)  
        {
          case '\r': 
          case '\n': 
          case '\t':
          case '\'' :
          case ';' :
            // Any open literal is closed first. The code term follows, joined by the operator
            // unless it starts the text.
            if(quote)
            {
              text += quoted ? "' " : " ";
              quote = false;
            }
            if(text.Length > 0)
            {
              text += concat + " ";
            }
            text += GetHexValue(C) + " ";
						break;
					default:
            // A new literal opens, preceded by the operator when something came before it.
            if(!quote)
            {
              if(text.Length > 0)
              {
                text += concat + " ";
              }
              if(quoted)
                text += "'";
            
              quote = true;
            }
        
						text += C;
						break;
        }
      }

      // Closes the last literal. Tracing "it's" in SQL mode gives 'it' + CHAR(39) + 's'.
      if(quote && quoted)
      {
        text += "'";
      }

      return text;
    }

    private String GetHexValue(char findChar)
    {
      byte b;
      switch(connType)
      {
        case 0: 
          // Decimal character code, so a line feed becomes CHAR(10).
          return "CHAR(" + (int) (findChar) + ")";
        case 1:
          // The byte cast keeps the low 8 bits, which covers all five special characters; a line
          // feed becomes x'0A'.
          b =  (byte)findChar;
          return "x'" + hex_value[(b & 0xF0) >> 4] + hex_value[b & 0x0F] + "'";
        default:
          return "";
      }
      
    }
  }
}
