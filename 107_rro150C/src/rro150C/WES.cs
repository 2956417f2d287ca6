/*
 * Right-justifies the attribute value by prepending fill characters until it reaches the width
 * given by the first argument. Only the first character of the optional second argument is used as
 * the fill, and it defaults to a space. A value already at least as long as the width comes back
 * unchanged.
 */
using System;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Web;

namespace rro150C {
  internal class WES : WIN, Yx {
    public String jD() {
      string info = "<rsb:info title='[rss:attr | rjust(integer_width[, character])]' desc='Returns the right-justified attribute value in a string of length specified by the second parameter. Padding is done using the fillchar specified by the first parameter.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='width'     desc='The total width of the output string.' required='true'/><input name='character' desc='The optional character used for padding, if not specified this defaults to a space.' default=' ' /><output desc='The string right justified with the required padding.  The original string is returned if the requested width is less than length of the attribute.'/></rsb:info>";
      return info;
    }
    public override String OB(String value, String[] args) {
      if (args.Length < 1) {
        throw new CodedException(WIS.Px(this), "You must set at least one parameter.");
      }
      Char fillChar = ' ';
      if (args.Length > 1) {
        // An empty second argument has no character at index 0, so this line throws
        // IndexOutOfRangeException.
        fillChar = args[1][0];
      }
      int width = WIS.r(args[0], 0);
      if (value.Length >= width) {
        return value;
      }
      int padCount = width - value.Length;
      String padding = "";
      for (int i = 0; i < padCount; i++) {
        padding += fillChar;
      }
      // Example: width 5, fill * and value ab give ***ab.
      return padding + value;
    }
  }
}
