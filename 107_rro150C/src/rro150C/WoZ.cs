/*
 * Produces random alphanumeric text of a given length, eight characters by default, from a static
 * Random shared by all instances.
 */
using System;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Web;

namespace rro150C {
  internal class WoZ : WIj, Yx {
    public String jD() {
      string info = "<rsb:info title='[ rss:attr | randomtext([integer_count])]' desc='Returns random text for the specified amount of characters.'><ns prefix=Miscellaneous    name=http://www.melmetro.com/formatters/misc /><input name='count' desc='The optional number of characters to return. The default is 8.' default='8'/><output desc='The random text.'/></rsb:info>";
      return info;
    }
    public override String OB(String value, String[] args) {
      int count = 8;
      // The count is read only when exactly one argument is given. Exceptions from WIS.r are
      // swallowed, so the count stays 8.
      if (args.Length == 1) {
        try { count = WIS.r(args[0], 8); } catch (Exception) { }
      }

      String text = "";
      for (int i = 0; i < count; i++) {
        // Even positions get a digit, odd multiples of 3 an uppercase letter, and other odd
        // positions a lowercase letter. Eight characters follow the pattern digit, lower, digit,
        // upper, digit, lower, digit, lower.
        if (i % 2 == 0) {
          text += (Char)(48 + Generator.Next(10));
          continue;
        }
        if (i % 3 == 0) {
          text += (Char)(65 + Generator.Next(26));
          continue;
        }
        text += (Char)(97 + Generator.Next(26));
      }
      return text;
    }
    private static Random Generator = new Random();
  }
}
