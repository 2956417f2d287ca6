/*
 * Multiplies the numeric attribute value by a factor taken from the first argument, defaulting to
 * 2, and passes the product to WIS.dk.
 */
using System;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Web;

namespace rro150C {
  internal class WoP : WIN, Yx {
    public String jD() {
      string info = "<rsb:info title='[rss:attr | " + WIS.Px(this) + "([value])]' desc='Returns the result of multiplying the numeric attribute value with the specified value of the parameter.'><ns prefix=Math             name=http://www.melmetro.com/formatters/math /><input name='value' desc='The optional numeric value to multiply the numeric attribute value by. Default is 2.' default='2'/><output desc='The results of multiplying the numeric attribute value with the specified parameter value.'/></rsb:info>";
      return info;
    }
    public override String OB(String value, String[] args) {
      // Both operands come from WIS.M, called with 0 and 2 as second arguments. Example: value 3
      // with no arguments gives 6.
      double number = WIS.M(value, 0);
      double factor = 2;
      if (args != null && args.Length > 0) {
        factor = WIS.M(args[0], 2);
      }
      return WIS.dk(number * factor);
    }
  }
}
