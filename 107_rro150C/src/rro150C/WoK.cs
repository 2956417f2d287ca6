/*
 * Returns a random integer from a static Random shared by all instances, bounded by the first
 * argument or by 100 by default.
 */
using System;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Web;

namespace rro150C {
  internal class WoK : WIj, Yx {
    public String jD() {
      string info = "<rsb:info title='[rss:attr | " + WIS.Px(this) + "([integer_value])]' desc='Returns a random integer between 0 and the parameter value.'><ns prefix=Math             name=http://www.melmetro.com/formatters/math /><input name='value' desc='The optional value that limits the highest possible random integer. Default is 100.' default='100' /><output desc='A random integer between 0 and the specified value.'/></rsb:info>";
      return info;
    }

    public override String OB(String value, String[] args) {
      int max = 100;
      if (args != null && args.Length > 0) {
        max = WIS.r(args[0], 100);
      }
      // Random.Next(0, max) excludes max, so the default yields 0 to 99. A max of 0 yields 0, and
      // a negative max throws ArgumentOutOfRangeException.
      return WIS.dm(Generator.Next(0, max));
    }
    private static Random Generator = new Random();
  }
}
