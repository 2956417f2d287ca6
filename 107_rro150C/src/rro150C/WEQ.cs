/*
 * Takes a substring counted from the right end of the attribute value. The index is how many
 * characters to skip from the end, and the optional length is how many characters to keep
 * leftwards from there. A missing first argument throws. A negative index, or one not below the
 * value length, returns the value unchanged.
 */
using System;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Web;

namespace rro150C {
  internal class WEQ : WIN, Yx {
    public String jD() {
      string info = "<rsb:info title='[rss:attr | substring(integer_index[, integer_length])]' desc='Returns a substring of the attribute value; starts at the index specified by the parameter and counts to the right.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='index' desc='The zero-based index at which the substring starts from the right.' required='true' /><input name='length' desc='The optional length of characters from the start index. The substring to the end is returned if length is not specified.'/><output desc='The substring.'/></rsb:info>";
      return info;
    }
    public override String OB(String value, String[] args) {
      if (args.Length < 1) {
        throw new CodedException(WIS.Px(this), "You must set one parameter.");
      }
      int index = WIS.r(args[0], 0);
      int length = args.Length > 1 ? WIS.r(args[1], -1) : -1;
      if (index >= 0 && value.Length > index) {
        if (length < 0) {
          value = value.Substring(0, value.Length - index);
        } else {
          // Example: abcdef with index 1 and length 2 makes length 3, and Substring(3, 2) gives
          // de. Without a length, the result is abcde.
          length = Math.Min(value.Length, index + length);
          value = value.Substring(value.Length - length, length - index);
        }
      }
      return value;
    }
  }
}
