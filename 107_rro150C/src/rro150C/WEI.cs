/*
 * Splits the attribute value on a delimiter and returns one token counted from the right, where
 * index 1 is the last token. An index of 0, an index out of range, or a value for which WIS.dl
 * holds yields an empty string. Fewer than two arguments throws.
 */
using System;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Web;

namespace rro150C {
  internal class WEI : WIN, Yx {
    public String jD() {
      string info = "<rsb:info title='[rss:attr | rsplit(delimiter, integer_index)]' desc='Splits the string represented by the attribute value into tokens delimited with the first parameter and returns the token at the index specified by the second parameter; counts from the right.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='delimiter' desc='The string used as a separator for splitting the string into tokens.' required='true' /><input name='index' desc='The index of the token requested where the first token is at index 1.' required='true' /><output desc='The requested token.'/></rsb:info>";
      return info;
    }
    public override String OB(String value, String[] args) {
      if (args.Length < 2) {
        throw new CodedException(WIS.Px(this), "You must set two paramters.");
      }
      int index = WIS.r(args[1], 1);
      if (index == 0 || WIS.dl(value)) {
        return "";
      }
      // When WIS.dl holds for the delimiter argument, a single space is used instead.
      String delimiter = WIS.dl(args[0]) ? " " : args[0];
      String[] tokens = WIS.J(value, false, delimiter);
      int count = tokens.Length;
      // Example with tokens a, b, c: index 1 maps to position 2 (c), and index -1 maps to position
      // 0 (a), so negative indexes count from the left. Index -4 falls outside and returns empty.
      if (index >= 1 && index <= count) {
        index = count - index;
      } else if (index < 0 && count + index >= 0) {
        index = -1 - index;
      } else {
        return "";
      }
      return tokens[index];
    }
  }
}
