using System;

namespace dorvaTor {
  class UFk : Unr, Al {
    public String YB() {
      String format = "<rsb:info title='[rss:attr | substring(integer_index[, integer_length])]' desc='Returns a substring of the attribute value; starts at the index specified by the parameter.'>"
          + "<ns prefix=String         name=http://www.melmetro.com/formatters/string />"
          + "<input name='index' desc='The zero-based index at which the substring starts.' required='true' />"
          + "<input name='length' desc='The optional length of characters from the start index. A substring to the end of the string "
          + "is returned if length is not specified.'/>"
          + "<output desc='The substring.'/>"
      + "</rsb:info>";

      return format;
    }


    public override String Ge(String value, String[] args) {
      if (args.Length < 1) {
        throw new UgQ(Uni.fM(this), "You must set one parameter.");
      }
      // The index comes from Uni.u with 0 as its second argument. The length comes from Uni.u with
      // -1, or is -1 when absent.
      int index = Uni.u(args[0], 0);
      int length = (args.Length > 1) ? Uni.u(args[1], -1) : -1;

      // A negative index, or one at or past the end, returns the value as is, so index 10 on 'abc'
      // gives 'abc'.
      if (index >= 0 && value.Length > index) {
        // A negative length takes everything from index onward through UlQ.y(value, index).
        if (length < 0) {
          value = UlQ.y(value, index);
        } else {
          // The length becomes an end position capped at the string length. For 'abcdef', index 2
          // and length 10 give min(6, 12) = 6, which is passed to UlQ.I with the index.
          length = Math.Min(value.Length, index + length);
          value = UlQ.I(value, index, length);
        }
      }

      return value;
    }
  }
}
