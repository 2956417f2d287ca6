/*
 * Strips HTML-like markup by repeatedly cutting out the text from the first < up to the next >
 * after it. After each cut, the search starts again from the beginning of the string.
 */
using System;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Web;

namespace rro150C {
  internal class WEj : WIN, Yx {
    public String jD() {
      string info = "<rsb:info title='[rss:attr | " + WIS.Px(this) + "()]' desc='Returns the string with any HTML markup removed.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><output desc='Returns the original string with any HTML markup removed.'/></rsb:info>";
      return info;
    }
    public override String OB(String value, String[] args) {
      String result = value;

      if (value.Length > 0) {
        int start = result.IndexOf('<');
        int end = start >= 0 ? result.IndexOf('>', start) : -1;

        // Stops once no ">" follows the first "<".
        while (start >= 0 && end > 0 && end > start) {
          // Example: a<b>c<d becomes ac<d. No > follows the remaining <, so the loop then ends.
          result = result.Substring(0, start) + result.Substring(end + 1);
          start = result.IndexOf('<');
          end = start >= 0 ? result.IndexOf('>', start) : -1;
        }
      }
      return result;
    }
  }
}
