/*
 * Deletes characters from the attribute value, starting at a zero-based index and removing either
 * the given count or everything to the end. At least one argument is required. When WIS.dl holds
 * for the value, an empty string is returned.
 */
using System;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Web;

namespace rro150C {
  internal class WEx : WIN, Yx {
    public String jD() {
      string info = "<rsb:info title='[rss:attr | remove(integer_index[, integer_count])]' desc='Deletes characters from the attribute value; begins at the zero-based index specified by the first parameter.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='index' desc='The position to begin deleting the characters.' required='true' /><input name='count' desc='The optional number of characters to delete. If not provided all characters starting from the specified index will be deleted.'  /><output desc='The string that represents the attribute value after the specified number of characters has been deleted.'/></rsb:info>";
      return info;
    }
    public override String OB(String value, String[] args) {
      if (args.Length < 1) {
        throw new CodedException(WIS.Px(this), "You must set at least one parameter.");
      }
      if (WIS.dl(value)) {
        return "";
      }
      // A negative index is clamped to 0. An index at or past the end leaves the value unchanged.
      int index = Math.Max(WIS.r(args[0], 0), 0);
      if (index >= value.Length) {
        return value;
      }
      int count = args.Length > 1 ? WIS.r(args[1], value.Length) : value.Length;
      if (count <= 0) {
        return value;
      }
      // The count is capped at the characters left. Example: abcdef with index 2 and count 2 gives
      // abef, and without a count it gives ab.
      return value.Remove(index, Math.Min(count, value.Length - index));
    }
  }
}
