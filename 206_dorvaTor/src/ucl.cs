using System;

namespace dorvaTor {
  class Ucl : Unr, Al {
    public String YB() {
      return "<rsb:info title='[rss:attr | toutc([outputformat][, inputformat])]' desc='Returns the date specified by the attribute value converted to UTC and formatted as specified by the outputformat parameter if one was provided.'>"
          + "<ns prefix='Date'           name=http://www.melmetro.com/formatters/date />"
          + "<input name='outputformat' desc='The optional format specifier. Valid specifiers include d (short date pattern), D (long date pattern), f (long date/short time pattern), F (long date/time pattern), g (general short date/time pattern), G (general short date/long time pattern), r or R (RFC1123 pattern), s (sortable date/time pattern), t (short time pattern), T (long time pattern), and file (Windows file time), MM/dd/yy, etc.' default=' ' />"
          + "<output desc='The date converted to UTC and formatted as specified.'/>"
          + "</rsb:info>";
    }


    public override String Ge(String value, String[] args) {
      try {
        string inputFormat = null;
        string outputFormat = null;
        // With null args both formats stay null, so Uni.b gets no input format and d gets no
        // output format.
        if (args != null) {
          if (args.Length > 0) {
            outputFormat = args[0];
          }
          if (args.Length > 1) {
            inputFormat = args[1];
          }

          // When Uni.MB(outputFormat) is true, the input format is reused for output, matching the
          // todate formatter's fallback.
          if (Uni.MB(outputFormat)) {
            outputFormat = inputFormat;
          }
        }

        Ung dt = Uni.b(value, Ung.l(), inputFormat);
        // d is called with true, the same flag the current-time formatter passes when it formats
        // Ung.l().
        return dt.d(outputFormat, true);
      } catch (Exception ex) {
        throw new UgQ(Uni.fM(this), Uni.lP(ex));
      }
    }
  }
}
