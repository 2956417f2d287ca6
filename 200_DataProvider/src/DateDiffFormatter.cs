/*
 * Parses the attribute date and a comparison date, which is the second parameter or
 * DateTimeParser.E() when that parameter is absent or blank. It returns date.m(compareDate, unit)
 * converted by StringUtil.vk, where the interval parameter chooses the unit code. All exceptions
 * are rewrapped as DetailedException tagged by StringUtil.xf(this).
 */
using System;
namespace DataProvider {
  /// <summary>
  /// dateDiff([interval][, value][, inputformat])
  /// </summary>
  internal class DateDiffFormatter: AttributeFormatterBase, IPathResolver {
    /// <summary>
    /// info String
    /// </summary>
    public string GetRootName () {
      string retval;
      retval = "<rsb:info title='[rss:attr | " + StringUtil.xf(this) + "([interval][, value][, inputformat])]' desc='Returns the difference (in units specified by the first parameter) between now and the date specified by the second parameter.'><ns prefix='Date'           name=http://www.melmetro.com/formatters/date /><input name='interval' desc='The optional interval you want the result in. Specify day, hour, minute, second, or millisecond.' default='Minute' values='Day,Hour,Minute,Second,Millisecond'/><input name='value' desc='The optional string representation of the date to compare with attribute value. Default is now.'/><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='The difference between the two dates.'/></rsb:info>";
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
        string interval = "Minute";
        string inputFormat = null;
        DateTimeParser compareDate = DateTimeParser.E();
        if((strParams != null)) {
          if((strParams.Length > 0)) {
            interval = StringUtil.tQ(strParams[0], "Minute");
          }
          // The input format at index 2 is read before the comparison date at index 1 is parsed,
          // so both dates share the same format.
          if((strParams.Length > 2)) {
            inputFormat = strParams[2];
          }
          if((strParams.Length > 1) && (!StringUtil.vO(strParams[1]))) {
            compareDate = DateTimeParser.T(strParams[1], inputFormat);
          }
        }

        // After lower-casing, day, hour, minute, second and millisecond map to unit codes 0 to 4.
        // For example, "HOUR" becomes hour and code 1.
        interval = interval.ToLower();
        // An unrecognized interval is not rejected here. unit stays -1 and is passed on to date.m
        // as is.
        int unit = -1;
        if((interval.Equals("day"))) {
          unit = 0;
        } else {
          if((interval.Equals("hour"))) {
            unit = 1;
          } else {
            if((interval.Equals("minute"))) {
              unit = 2;
            } else {
              if((interval.Equals("second"))) {
                unit = 3;
              } else {
                if((interval.Equals("millisecond"))) {
                  unit = 4;
                }
              }
            }
          }
        }

        // The attribute date is the receiver and compareDate is the argument, so swapping them
        // changes what m is called on.
        DateTimeParser date = StringUtil.tt(strTv, DateTimeParser.E(), inputFormat);
        return StringUtil.vk(date.m(compareDate, unit));
      } catch(Exception ex) {
        throw new DetailedException(StringUtil.xf(this), StringUtil.xB(ex));
      }
    }
  }
}
