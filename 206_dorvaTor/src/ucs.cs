using System;
using System.Web;

namespace dorvaTor {
  class UcS : Unr, Al {
    public String YB() {
      String format = "<rsb:info title='[rss:attr | truncate(integer_count)]' desc='Truncates the attribute value to the number of characters specified by the parameter.'>"
          + "<ns prefix=String         name=http://www.melmetro.com/formatters/string />"
          + "<input name='count' desc='The number of characters in the resulting string.' required='true' />"
          + "<output desc='The truncated string.'/>"
      + "</rsb:info>";

      return format;
    }


    public override String Ge(String value, String[] args) {
      // args must be non-null and non-empty, or UgQ is thrown.
      if (args.Length < 1) {
        throw new UgQ(Uni.fM(this), "You must set one parameter.");
      }
      // The count comes from Uni.u with 1 as its second argument.
      int count = Uni.u(args[0], 1);

      // A negative count, or a value no longer than count, is returned whole. 'abcdef' with count
      // 3 goes through UlQ.I(value, 0, 3). A null value throws here.
      if (count >= 0 && value.Length > count) {
        value = UlQ.I(value, 0, count);
      }

      return value;
    }
  }
}
