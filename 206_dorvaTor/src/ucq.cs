using System;
using System.Web;

namespace dorvaTor {
  class UcQ : Unr, Al {
    public String YB() {
      String format = "<rsb:info title='[rss:attr | " + (Uni.fM(this)) + "(email[, subject])]' desc='Creates a mail-to link to the email address specified by the parameter. The text represented by the attribute value is displayed as a hyperlink.'>"
          + "<ns prefix=HTML             name=http://www.melmetro.com/formatters/html />"
          + "<input name='email' desc='The email address of the recipient.' required='true' />"
          + "<input name='subject' desc='The optional default subject to use for the email.' />"
          + "<output desc='The text represented by the attribute value displayed as a hyperlink.' />"
      + "</rsb:info>";

      return format;
    }


    public override String Ge(String value, String[] args) {
      // args must be non-null with at least one entry; a third or later entry is ignored.
      if (args.Length < 1) {
        throw new UgQ(Uni.fM(this), "You must set at least one parameter.");
      }
      // Address and subject are HTML-attribute encoded, not URL encoded, so a space in the subject
      // stays a literal space in the href. The link text is not encoded.
      if (args.Length > 1) {
        return "<a href=\"mailto:" + HttpUtility.HtmlAttributeEncode(args[0]) + "?subject=" + HttpUtility.HtmlAttributeEncode(args[1]) + "\">" + value + "</a>";
      } else {
        return "<a href=\"mailto:" + HttpUtility.HtmlAttributeEncode(args[0]) + "\">" + value + "</a>";
      }
    }
  }
}
