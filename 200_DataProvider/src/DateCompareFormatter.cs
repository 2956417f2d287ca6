/*
 * Compares the attribute date with a second date and returns the signed result of
 * compareDate.x(date) as a string. The second date is the first parameter, or DateTimeParser.E()
 * when that parameter is absent or blank.
 */
using System;
namespace DataProvider {
  /// <summary>
  /// compareDate([value][, inputformat])
  /// </summary>
  internal class DateCompareFormatter: AttributeFormatterBase, IPathResolver {
    /// <summary>
    /// info String
    /// </summary>
    public string GetRootName () {
      string retval;
      retval = "<rsb:info title='[rss:attr | " + StringUtil.xf(this) + "([value][, inputformat])]' desc='Returns a signed number indicating the relative values of dates represented by the attribute value and parameter value.'><ns prefix='Date'           name=http://www.melmetro.com/formatters/date /><input name='value' desc='The optional string representation of the date that will be compared with the attribute value. Default is now.'/><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='A signed number that will be less than 0 if date represented by attribute value is after the date represented by parameter value, 0 if they are they same, greater than 0 if  if date represented by attribute value is before the date represented by parameter value.'/></rsb:info>";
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
        DateTimeParser compareDate = DateTimeParser.E();
        string inputFormat = null;
        // The input format in strParams[1] is read before the comparison date is parsed, so one
        // format applies to both the parameter date and the attribute value.
        if((strParams != null)) {
          if((strParams.Length > 1)) {
            inputFormat = strParams[1];
          }
          if((strParams.Length > 0) && (!StringUtil.vO(strParams[0]))) {
            compareDate = DateTimeParser.T(strParams[0], inputFormat);
          }
        }

        DateTimeParser date = StringUtil.tt(strTv, DateTimeParser.E(), inputFormat);
        // compareDate is the receiver and the attribute date is the argument. The sign convention
        // stated in the descriptor depends on this order.
        return StringUtil.vx(compareDate.x(date));
      } catch(Exception e) {
        // Parse and comparison failures are rethrown as a DetailedException tagged with
        // StringUtil.xf(this) and carrying text from StringUtil.xB.
        throw new DetailedException(StringUtil.xf(this), StringUtil.xB(e));
      }
    }
  }
}
