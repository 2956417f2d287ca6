/*
 * Formats the numeric attribute value as a percentage with en-US number formatting. The number of
 * decimals comes from the first argument, or is 2 by default.
 */
using System;
using System.Globalization;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Web;

namespace rro150C {
  internal class Wor : WIN, Yx {
    public String jD() {
      string info = "<rsb:info title='[rss:attr | percentage([integer_count])]' desc='Returns the numeric value formatted as a percentage.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='count' desc='The optional number that indicates how many places to the right of the decimal are displayed.' default='2'/><output desc='The original value formated as a percentage.'/></rsb:info>";
      return info;
    }
    public override String OB(String value, String[] args) {
      int decimals = 2;
      if (args != null && args.Length > 0) {
        decimals = WIS.r(args[0], 2);
      }
      double number = WIS.M(value, 0);

      // A fresh CultureInfo gives a writable NumberFormat. A negative count leaves its default of
      // 2, and a count above 99 throws. The P format multiplies by 100, so 0.256 with 1 decimal
      // shows 25.6 with a percent sign.
      NumberFormatInfo format = new System.Globalization.CultureInfo("en-US", false).NumberFormat;

      if (decimals >= 0) {
        format.PercentDecimalDigits = decimals;
      }
      return number.ToString("P", format);
    }
  }
}
