/*
 * Joins all values of a multi-valued attribute into one string. The delimiter comes from the first
 * argument, or is a comma by default, and goes between neighbours but not after the last value.
 * Unlike the other formatters here, OB takes an array of values and is not an override.
 */
using System;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Web;

namespace rro150C {
  internal class WoH : Yx {
    public String jD() {
      string info = "<rsb:info title='[rss:attr | print([delim])]' desc='Returns a string with all the values of the attribute concatenated using the specified delimiter.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='delim' desc='The optional delimiter to separate values with. Default is a comma.' default=','/><output desc='The concatenated values.'/></rsb:info>";
      return info;
    }
    public String OB(String[] values, String[] args) {
      // A null or empty values array throws. Example: a, b, c with delimiter | give a|b|c.
      if (values == null || (values.Length < 1)) {
        throw new CodedException(WIS.Px(this), "Attribute value is required.");
      }
      String delimiter = ",";
      if (args != null && args.Length > 0) {
        delimiter = args[0];
      }
      String result = "";
      for (int i = 0; i < values.Length; i++) {
        result += values[i] + ((i == values.Length - 1) ? "" : delimiter);
      }
      return result;
    }
  }
}
