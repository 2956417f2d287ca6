using System;

namespace dorvaTor {
  class Uch : UnP, Al {
    public String YB() {
      // The title uses Uni.fM(this) lower-cased, unlike the other formatters, which embed it
      // unchanged.
      String format = "<rsb:info title='[rss:attr | " + (Uni.fM(this).ToLower()) + "([outputformat])]' desc='Returns the current system UTC date and time.'>"
          + "<ns prefix='Date'           name=http://www.melmetro.com/formatters/date />"
          + "<input name='outputformat' desc='The optional format specifier. Valid specifiers include d (short date pattern), D (long date pattern), f (long date/short time pattern), F (long date/time pattern),"
          + "  g(general short date/time pattern), G (general short date/long time pattern), r or R (RFC1123 pattern), s (sortable date/time pattern), t (short time pattern), T (long time pattern), file (Windows file time),"
          + " MM/dd/yy, etc.' default=' ' />"
          + "<output desc='Current date and time expressed as (UTCCoordinated Universal Time ).'/>"
      + "</rsb:info>";

      return format;
    }


    public override String Ge(String value, String[] args) {
      // A null or empty args passes null as the format. The second argument true is the same flag
      // the toutc formatter passes to d.
      return Ung.l().d(((args != null) && (args.Length > 0)) ? args[0] : null, true);
    }
  }
}
