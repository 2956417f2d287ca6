/*
 * Finds the last position of the first argument within the attribute value, searching backwards
 * from an optional start index. It returns WIS.dm of that index, where -1 means the substring was
 * not found.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;

using System.Management;

using System.Web;

using System.Windows.Forms;


using Microsoft.VisualBasic;




using System.Linq;

namespace rro150C {
  internal class WEt : WIN, Yx {
    public String jD() {
      string info = "<rsb:info title='[rss:attr | rfind(substring[, integer_startindex]) ]' desc='Returns the highest zero-based index at which the substring is found in the attribute value.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='substring' desc='The string to search for in the original value.' required='true' /><input name='startindex' desc='The optional index at which to start the search.' /><output desc='The index at which the substring is found.  If the substring is not found, -1 is returned.'/></rsb:info>";
      return info;
    }
    public override String OB(String value, String[] args) {
      if (args.Length < 1) {
        throw new CodedException(WIS.Px(this), "You must set at least one parameter.");
      }
      int startIndex = args.Length > 1 ? WIS.r(args[1], value.Length - 1) : value.Length - 1;
      // The start index is clamped to the range 0 through length-1. For abcabc and bc, no start
      // finds 4, while start 3 finds 1 because the match must end by index 3.
      startIndex = Math.Min(startIndex, value.Length - 1);
      startIndex = Math.Max(startIndex, 0);

      return WIS.dm(value.LastIndexOf(args[0], startIndex));
    }
  }
}
