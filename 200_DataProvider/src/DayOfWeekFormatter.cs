/*
 * Parses the attribute value as a date, with an optional input format, and maps date.v() to an
 * English weekday name from Monday through Sunday.
 */
using System;
namespace DataProvider {
  /// <summary>
  /// dayname([inputformat])
  /// </summary>
  internal class DayOfWeekFormatter: AttributeFormatterBase, IPathResolver {
    /// <summary>
    /// info String
    /// </summary>
    public string GetRootName () {
      string retval;
      retval = "<rsb:info title='[rss:attr | " + StringUtil.xf(this) + "([inputformat])]' desc='Returns the day of week for the date represented by the attribute value.'><ns prefix='Date'           name=http://www.melmetro.com/formatters/date /><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='The day of the week.' /></rsb:info>";
      return retval;
    }
    /// <summary>
    /// Formatter method.
    /// </summary>
    /// <param name="strTv">original Value</param>
    /// <param name="strParams">parameters array</param>
    /// <returns>string</returns>
    public override string Evaluate (string strTv, string[] strParams) {
      try {
        string inputFormat = null;
        if((strParams != null) && (strParams.Length > 0)) {
          inputFormat = strParams[0];
        }
        DateTimeParser date = StringUtil.tt(strTv, DateTimeParser.E(), inputFormat);
        // Subtracting 1 maps v() values 1 to 7 onto Monday to Sunday, so 3 yields Wednesday. A v()
        // of 0 gives -1, which is moved to 6, so both 0 and 7 yield Sunday.
        int i = (date.v() - 1);
        if((i < 0)) {
          i = 6;
        }
        switch(i) {
          case 0:
          return "Monday";
          case 1:
          return "Tuesday";
          case 2:
          return "Wednesday";
          case 3:
          return "Thursday";
          case 4:
          return "Friday";
          case 5:
          return "Saturday";
          case 6:
          return "Sunday";
          default:
          // Any other value reaches this throw inside the try, so the catch rewraps it through
          // StringUtil.xB like every other failure.
          throw new DetailedException(StringUtil.xf(this), "Unknown day of week.");
        }
      } catch(Exception ex) {
        throw new DetailedException(StringUtil.xf(this), StringUtil.xB(ex));
      }
    }
  }
}
