/*
 * Parses the attribute value as a date, using the first parameter as an optional input format, and
 * returns date.d() as a string through StringUtil.vx.
 */
using System;
namespace DataProvider {
  /// <summary>
  /// day([inputformat])
  /// </summary>
  internal class DayOfMonthFormatter: AttributeFormatterBase, IPathResolver {
    /// <summary>
    /// info String
    /// </summary>
    public string GetRootName () {
      string retval;
      retval = "<rsb:info title='[rss:attr | " + StringUtil.xf(this) + "([inputformat])]' desc='Returns the day component, expressed as a value between 1 and 31, of the date represented by the attribute value.'><ns prefix='Date'           name=http://www.melmetro.com/formatters/date /><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='The number representation of the day of the month.'/></rsb:info>";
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
        // With no parameter, StringUtil.tt receives a null format, with DateTimeParser.E() as its
        // alternative date.
        DateTimeParser date = StringUtil.tt(strTv, DateTimeParser.E(), inputFormat);
        return StringUtil.vx(date.d());
      } catch(Exception ex) {
        // Any failure is rethrown as a DetailedException tagged with StringUtil.xf(this) and
        // carrying the text from StringUtil.xB.
        throw new DetailedException(StringUtil.xf(this), StringUtil.xB(ex));
      }
    }
  }
}
