using System;

namespace dorvaTor {
  class UcV : Unr, Al {
    public String YB() {
      String format = "<rsb:info title='[rss:attr | " + (Uni.fM(this))
          + "()]' desc='Returns the name of the month for the numeric value specified by the attribute value.'>"
          + "<ns prefix='Date'           name=http://www.melmetro.com/formatters/date />"
          + "<output desc='The name of the month.' />"
      + "</rsb:info>";

      return format;
    }


    public override String Ge(String value, String[] args) {
      String[] months = { "January", "February", "March", "April", "May", "June", "July", "August", "September", "October", "November", "December" };

      // The number comes from Uni.u with 1 as its second argument and is then made zero-based, so
      // '3' maps to March.
      int month = Uni.u(value, 1);
      month--;

      String result;

      // Any number outside 1 to 12, such as '13' or '0', returns the original value unchanged.
      // Names are English whatever the culture.
      if (month < 0 || month >= months.Length) {
        result = value;
      } else {
        result = months[month];
      }

      return result;
    }
  }
}
