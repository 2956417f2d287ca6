/*
 * Replaces occurrences of the first argument in the attribute value with the second, through
 * WIS.a. When the third argument is true in any case, the first argument is read as a hexadecimal
 * character code instead. Fewer than two arguments throws. When WIS.dl holds for the value, it is
 * returned unchanged, and an empty search string returns the replacement alone.
 */
using System;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Web;

namespace rro150C {
  internal class WEg : WIN, Yx {
    public String jD() {
      string info = "<rsb:info title='[rss:attr | replace(oldvalue, newvalue[, ishex])]' desc='Replaces all occurrences of the first parameter in the string represented by the attribute value with the value of the second parameter.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='oldvalue' desc='The string to be replaced.' required='true' /><input name='newvalue' desc='The string to replace all occurrences of the first parameter.' required='true' /><input name='ishex' desc='The optional boolean value specifying whether the first parameter is a hex representation of a character to replace. Default is false.' default='false' /><output desc='The attribute value with all occurrences of the first parameter replaced with the value of the second parameter.'/></rsb:info>";
      return info;
    }
    public override String OB(String value, String[] args) {
      if (args.Length < 2) {
        throw new CodedException(WIS.Px(this), "You must set at least one parameter.");
      }
      if (WIS.dl(value)) {
        return value;
      }
      if (args.Length > 2 && "true".Equals(args[2].ToLower())) {
        // This writes the converted character back into the caller's args array, so afterwards
        // that slot holds the character rather than the hex text.
        args[0] = HexToChar(args[0]);
      }
      if (args[0] == "") {
        return args[1];
      }
      value = WIS.a(value, args[0], args[1]);
      return value;
    }
    private String HexToChar(String hex) {
      int code = System.Convert.ToInt32(hex, 16);
      String text = System.Convert.ToChar(code).ToString();
      return text;
    }
  }
}
