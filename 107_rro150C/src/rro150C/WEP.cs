/*
 * Returns a square root: WIS.M's result for the value, called with 0 as its second argument, goes
 * to Math.Sqrt, which yields NaN for negatives, and the result then passes through WIS.dk.
 */
using System;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Web;

namespace rro150C {
  internal class WEP : WIN, Yx {
    public String jD() {
      string info = "<rsb:info title='[rss:attr | " + WIS.Px(this) + "()]' desc='Returns the square root of the numeric attribute value.'><ns prefix=Math             name=http://www.melmetro.com/formatters/math /><output desc='The square root of the attribute value.'/></rsb:info>";
      return info;
    }
    public override String OB(String value, String[] args) {
      return WIS.dk(Math.Sqrt(WIS.M(value, 0)));
    }
  }
}
