using System;

namespace dorvaTor {
  /// <summary>
  /// Turns the attribute value into a SQL string expression. Control characters, quotes and ";"
  /// become CHAR(n) in SQL Server mode or x'HH' in SQLite mode, joined with + or ||.
  /// </summary>
  class UFF : Unr, Al {
    private enum DBMode {
      DB_MSSQL = 0,
      DB_SQLITE = 1
    }

    public string YB() {
      return @"<rsb:info title='[rss:attr | sqlescape()]' desc='Converts the attribute value to an SQL-escaped, single-line string.'><ns prefix=String         name=http://formatters.example/string /><input name='dbtype' desc='The database type to encode. The allowed values are SQL or SQLite. Default is SQL.' default='SQL' values='SQL,SQLite' /><output desc='An SQL-escaped version of the attribute value.'/></rsb:info>";
    }

    /// <summary>
    /// This is an instance field, set again from the first parameter on each call.
    /// </summary>
    private int dBMode = 0;

    private static char[] HEX_TABLE = new char[] { '0', '1', '2', '3',
            '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };
            
    public override string Ge(string input, string[] parameters) {
    	dBMode = (int)DBMode.DB_MSSQL;
    	if ((parameters != null) && (parameters.Length > 0)) {
    		if ("sqlite".Equals(parameters[0].ToLower())) {
    			dBMode = (int)DBMode.DB_SQLITE;
    		}
    	}

			bool useQuote = true;
			// An optional second parameter set to "false" omits the surrounding quotes.
			if ((parameters != null) && (parameters.Length > 1)) {
			  if ("false".Equals(parameters[1].ToLower())) {
			    useQuote = false;
			  }
			}

      string result = "";

      // Empty input gives an empty quoted literal.
      if (input.Length.Equals(0))
        return (useQuote ? "''" : "");

      string concatRule = "";

      switch (dBMode) {
      case (int)DBMode.DB_MSSQL: // MSSQL
        concatRule = "+";
        break;

      case (int)DBMode.DB_SQLITE: // SQLITE
        concatRule = "||";
        break;

      }

      string tmpResult = "";
      bool stringOpened = false;

      // Builds alternating quoted runs and character codes. For example, it's becomes 'it' +
      // CHAR(39) + 's'.
      for (int i = 0; i < input.Length; ++i) {
        char c = input[i];
        switch (c) {
        case '\'':
        case '\t':
        case '\r':
        case '\n':
        case ';':
          /*
           * NOTE! Special case! When a special character occurs, if a string
           * is open (this block has been at least partially gone through once)
           * the necessary neccessary CHAR() portion must be concatenated with
           * the previous character followed by a single quote. Also, if this
           * primMaybechar isn't the first char in the string, the concat rule.
           */

          if (stringOpened) {
            // Closes the open quoted run before the character code is emitted.
            tmpResult += useQuote ? "' " : " ";
            stringOpened = false;
          }

          if (tmpResult.Length > 0)
            tmpResult += concatRule + " ";
          tmpResult += GetHexString(c) + " ";
          break;

        default:
          if (!stringOpened) {
            if (tmpResult.Length > 0)
              tmpResult += concatRule + " ";
            if (useQuote)
              tmpResult += "'";
            stringOpened = true;
          }
          tmpResult += c;
          break;
        }
      }

      if (stringOpened && useQuote)
        tmpResult += "'";

      result = tmpResult;

      return result;
    }

    private string GetHexString(char c) {
      int mode = dBMode;

      switch (mode) {
       case (int) DBMode.DB_MSSQL:
        return "CHAR(" + (int) c + ")";

      case (int) DBMode.DB_SQLITE:
        // The cast keeps only the low byte, so characters above 255 lose their high bits. The
        // special characters handled here are all below 128.
        byte b = (byte) c;
        return "x'" + HEX_TABLE[b >> 4 & 0xF] + HEX_TABLE[b & 0xF] + "'";
      }
      return "";
    }
  }
}
