/*
 * SQL-escapes the attribute value into a single-line expression. Ordinary characters are grouped
 * into quoted literals, while tabs, line breaks, single quotes and semicolons become separate
 * character expressions, all joined with the dialect's concatenation operator. The first argument
 * picks the dialect (SQLite or the default), and a second argument of false turns quoting off. OB
 * sets dbType before building the string, and EncodeChar reads it to render each special
 * character.
 */
using System;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Web;

namespace rro150C {
  internal class WEE : WIN, Yx {
    public String jD() {
      string info = "<rsb:info title='[rss:attr | sqlescape()]' desc='Converts the attribute value to an SQL-escaped, single-line string.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='dbtype' desc='The database type to encode. The allowed values are SQL or SQLite. Default is SQL.' default='SQL' values='SQL,SQLite' /><output desc='An SQL-escaped version of the attribute value.'/></rsb:info>";
      return info;
    }

    /// <summary>
    /// The field is kept on the instance and set again from the first argument on each call.
    /// </summary>
    private int dbType = 0;

    public override String OB(String value, String[] args) {
      // The field is reset on every call so that an earlier SQLite call cannot carry over; any
      // first argument other than sqlite, in any case, selects the default dialect.
      dbType = 0;
      if (args != null && args.Length > 0) {
        if (args[0].ToLower().Equals("sqlite")) {
          dbType = 1;
        }
      }

      Boolean quoted = true;
      if (args != null && args.Length > 1) {
        if (args[1].ToLower().Equals("false")) {
          quoted = false;
        }
      }

      if (value.Length == 0) {
        return quoted ? "''" : "";
      }

      String concatOp = "";
      switch (dbType) {
      case 0:
        concatOp = "+";
        break;
      case 1:
        concatOp = "||";
        break;
      default:
        break;
      }

      String result = "";
      Boolean inQuote = false;

      // Example, default dialect: it's becomes 'it' + CHAR(39) + 's'. With SQLite the middle part
      // is x'27' and the joiner is ||.
      for (int pos = 0; pos < value.Length; pos++) {
        char ch = value[pos];
        switch (ch) {
        case '\t':
        case '\n':
        case '\r':
        case '\'':
        case ';':
          if (inQuote) {
            result += quoted ? "' " : " ";
            inQuote = false;
          }
          if (result.Length > 0) {
            result += concatOp + " ";
          }
          result += EncodeChar(ch) + " ";
          break;
        default:
          if (!inQuote) {
            if (result.Length > 0) {
              result += concatOp + " ";
            }
            if (quoted) {
              result += "'";
            }
            inQuote = true;
          }
          result += ch;
          break;
        }
      }

      if (inQuote && quoted) {
        result += "'";
      }

      return result;
    }

    private static char[] HexDigits = { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };

    private String EncodeChar(char ch) {
      switch (dbType) {
      case 0:
          return "CHAR(" + (Int32)ch + ")";
      case 1:
      // The cast keeps the low eight bits, so the output always has exactly two hex digits.
      byte code = (byte)ch;
      return "x'" + HexDigits[code>>4&15] + HexDigits[code&15] + "'";
      default:
      break;
      }
      return "";
    }
  }
}
