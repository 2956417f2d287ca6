/*
 * Handles a date attribute value: WIS.c receives the value, WIB.h() and an optional input format
 * taken from the first argument. The p() result of the returned WIB then goes through WIS.dm, and
 * jD describes that output as the month, 1 to 12. With null or empty args, the format stays null.
 */
using System;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Web;

namespace rro150C {
  internal class WoE : WIN, Yx {
    public String jD() {
      string info = "<rsb:info title='[rss:attr | " + WIS.Px(this) + "([inputformat])]' desc='Returns the month component expressed as a value between 1 and 12 of the date represented by the attribute value.'><ns prefix='Date'           name=http://www.melmetro.com/formatters/date /><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='The number representation of the month of the year.'/></rsb:info>";
      return info;
    }
    public override String OB(String value, String[] args) {
      try {
        String inputFormat = null;
        if (args != null && args.Length > 0) {
          inputFormat = args[0];
        }
        WIB date = WIS.c(value, WIB.h(), inputFormat);
        return WIS.dm(date.p());
      } catch (Exception ex) {
        // Any failure is rethrown as CodedException tagged with this formatter's name.
        throw new CodedException(WIS.Px(this), WIS.Pl(ex));
      }
    }
  }
}
