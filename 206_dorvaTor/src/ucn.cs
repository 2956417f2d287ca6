/*
 * Formatter whose descriptor advertises trimming leading white space. Ge returns Uni.lT of the
 * value and ignores args.
 */
using System;
using System.Web;

namespace dorvaTor {
  class Ucn : Unr, Al {
    public String YB() {
      String format = "<rsb:info title='[rss:attr | " + (Uni.fM(this)) + "()]' desc='Trims leading white space from an attribute.'>"
          + "<ns prefix=String         name=http://www.melmetro.com/formatters/string />"
          + "<output desc='The trimmed string.'/>"
      + "</rsb:info>";

      return format;
    }


    public override String Ge(String value, String[] args) {
      return Uni.lT(value);
    }
  }
}
