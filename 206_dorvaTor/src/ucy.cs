/*
 * Supplies a fixed info block describing a URL-encoding attribute formatter, and hands each
 * value's conversion to Uni.MG.
 */
using System;
using System.Web;

namespace dorvaTor {
  class Ucy : Unr, Al {
    public String YB() {
      String format = "<rsb:info title='[rss:attr | urlencode()]' desc='Converts the attribute value to a URL encoded string.'>"
          + "<ns prefix=HTML             name=http://www.melmetro.com/formatters/html />"
          + "<output desc='The result of URL encoding.'/>"
      + "</rsb:info>";

      return format;
    }


    /// <summary>
    /// The args array is never read, so any arguments given to the formatter are ignored and the
    /// result is whatever Uni.MG returns.
    /// </summary>
    public override String Ge(String value, String[] args) {
      return Uni.MG(value);
    }
  }
}
