/*
 * Parses the attribute value as a date and formats it again with an optional format specifier. Any
 * failure is wrapped in a formatter exception. Get returns the metadata text that documents the
 * parameter and the output.
 */
using System;

namespace rro150C {
  class FSFormatter_FromFileTime : FSFormatter, iRIFormatterInformation {
    public string Get() {
      return "<rsb:info title='[rss:attr | fromfiletime"
              + "([outputformat])]"
              + "' desc='Converts a valid file time to a valid datetime value formatted as specified by the parameter if one was provided.'>"
              + "<ns prefix='Date'           name=http://www.melmetro.com/formatters/date />"
              + "<input name='outputformat' desc='The optional output format specifier. Valid specifiers include d "
              + "(short date pattern), D (long date pattern), f (long date/short time pattern), F (long date/time pattern), g (general short date/time pattern), G (general short date/long time pattern), "
              + "r or R (RFC1123 pattern), s (sortable date/time pattern), t (short time pattern), T (long time pattern), file (Windows file time), MM/dd/yy, etc.' />"
              + "<output desc='The filetime converted to a valid datetime string.'/></rsb:info>";
    }
    public override string Save(string val, string[] parameters) {
     
      try {
      // Utils.parseDate receives the current time from DateUtil.Now() as its second argument.
      DateUtil date = Utils.parseDate(val, DateUtil.Now());
      // With a null or empty parameter array, null is passed as the format, so DateUtil.ToString
      // chooses the layout itself; otherwise only the first parameter is used and any extra ones
      // are ignored.
      return date.ToString(parameters != null && parameters.Length > 0 ? parameters[0] : null);
      } catch (Exception e) {
        // Any exception from parsing or formatting is rethrown as an RIFormatterException that
        // carries this formatter's name and the extended exception text, so callers see one
        // exception type.
        throw new RIFormatterException(Utils.getName(this), Utils.getExtendedException(e));
      } 
    }
  }
}
