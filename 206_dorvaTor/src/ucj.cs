/*
 * todate formatter. Ge reads an optional output format and an optional input format, in that
 * order, from args. It converts the value through Uni.b using the input format, then returns dt.Ca
 * of the output format. Every failure surfaces as UgQ.
 */
using System;

namespace dorvaTor {
  class UcJ : Unr, Al {
    public String YB() {
      return "<rsb:info title='[rss:attr | todate([outputformat][,inputformat])]' desc='Returns the date specified by the attribute value formatted as specified by the parameter if one was provided.'>"
          + "<ns prefix='Date'           name=http://www.melmetro.com/formatters/date />"
          + "<input name='outputformat' desc='The optional output format specifier. Valid specifiers include d (short date pattern), D (long date pattern), f (long date/short time pattern), F (long date/time pattern), g (general short date/time pattern), G (general short date/long time pattern), r or R (RFC1123 pattern), s (sortable date/time pattern), t (short time pattern), T (long time pattern), file (Windows file time), MM/dd/yy, etc.' default=' ' />"
          + "<input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/>"
          + "<output desc='The current system date formatted as specified.'/>"
             + "</rsb:info>";
    }

    
    public override String Ge(String value, String[] args) {
      try {
        string outputFormat = null;
        string inputFormat = null;
        // When args is null, both formats stay null and the fallback below is skipped.
        if (args != null) {
          if (args.Length > 0) {
            outputFormat = args[0];
          }
          if (args.Length > 1) {
            inputFormat = args[1];
          }

          // When Uni.MB(outputFormat) is true, the input format doubles as the output format. A
          // value read with 'MM/dd/yy' is then written back with that same pattern.
          if (Uni.MB(outputFormat)) {
            outputFormat = inputFormat;
          }
        }

        Ung dt = Uni.b(value, Ung.l(), inputFormat);

        // Ca does the output formatting. The specifiers the descriptor lists, such as 'd', 'R' or
        // 'file', are passed straight through.
        return dt.Ca(outputFormat);
      } catch (Exception ex) {
        // Exceptions from Uni.b or Ca are wrapped in UgQ using Uni.lP(ex).
        throw new UgQ(Uni.fM(this), Uni.lP(ex));
      }
    }
  }
}
