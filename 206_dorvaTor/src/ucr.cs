/*
 * Supplies a fixed info block describing a URL-decoding attribute formatter, and hands each
 * value's conversion to Uni.MP.
 */
using System;
using System.Web;

namespace dorvaTor {
  class Ucr : Unr, Al {
    public String YB() {
      String format = "<rsb:info title='[rss:attr | urldecode()]' desc='Converts the attribute value to a URL decoded string.'>"
          + "<ns prefix=HTML             name=http://www.melmetro.com/formatters/html />"
          + "<output desc='The result of URL decoding.'/>"
      + "</rsb:info>";

      return format;
    }


    /// <summary>
    /// The args array is never read, so any arguments given to the formatter are ignored and the
    /// result is whatever Uni.MP returns.
    /// </summary>
    public override String Ge(String value, String[] args) {
      return Uni.MP(value);
    }
  }
}
