using System;
using System.Web;

namespace dorvaTor {
  class UFA : Unr, Al {
    public String YB() {
      String format = "<rsb:info title='[rss:attr | " + (Uni.fM(this)) + "(url)]' desc='Creates a named anchor.'>"
          + "<ns prefix=HTML             name=http://www.melmetro.com/formatters/html />"
          + "<input name='url' desc='The location of the resource.' required='true' /> "
          + "<output desc='The named anchor.' />"
      + "</rsb:info>";

      return format;
    }


    public override String Ge(String value, String[] args) {
      // args must be non-null with at least one entry. Only the name is HTML-attribute encoded;
      // the text is inserted as given.
      if (args.Length < 1) {
        throw new UgQ(Uni.fM(this), "You must set one parameter.");
      }
      return "<a name=\"" + HttpUtility.HtmlAttributeEncode(args[0]) + "\">" + value + "</a>";
    }
  }
}
