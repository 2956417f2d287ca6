/*
 * Wraps the attribute value in an HTML i element. YB describes it with no parameters, and Ge
 * ignores args.
 */
using System;
using System.Web;

namespace dorvaTor {
  class Uce : Unr, Al {
    public String YB() {
      String format = "<rsb:info title='[rss:attr | " + (Uni.fM(this)) + "()]' desc='Renders the text represented by the attribute value in italics.'>"
          + "<ns prefix=HTML             name=http://www.melmetro.com/formatters/html />"
          + "<output desc='The text rendered in italic typeface.' />"
      + "</rsb:info>";

      return format;
    }


    public override String Ge(String value, String[] args) {
      // The value is inserted as given; a null value yields '<i></i>'.
      return "<i>" + value + "</i>";
    }

  }
}
