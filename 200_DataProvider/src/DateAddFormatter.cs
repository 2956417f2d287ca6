/*
 * Parses the attribute value as a date, shifts it by a signed number of one interval unit, and
 * renders it. Interval, amount, output format and input format are optional positional parameters.
 * Every failure, including an unknown interval, surfaces as a DetailedException tagged by
 * StringUtil.xf(this).
 */
using System;
namespace DataProvider {
  /// <summary>
  /// dateAdd([interval][, integer_value][, outputformat][, inputformat])
  /// </summary>
  internal class DateAddFormatter: AttributeFormatterBase, IPathResolver {
    /// <summary>
    /// info String
    /// </summary>
    public string GetRootName () {
      string retval;
      retval = "<rsb:info title='[rss:attr | " + StringUtil.xf(this) + "([interval][, integer_value][, outputformat][, inputformat])]' desc='Returns a string value of the datetime that results from adding the specified number interval (a signed integer) to the specified date part of the date.'><ns prefix='Date'           name=http://www.melmetro.com/formatters/date /><input name='interval' desc='The optional interval you want to add.  Specify year, month, day, hour, minute, second, or millisecond.' default='Minute' values='Year,Month,Day,Hour,Minute,Second,Millisecond'/><input name='value' desc='The optional number of intervals you want to add. Can either be positive for dates in the future or negative for dates in the past.' default='1'/><input name='outputformat' desc='The optional output format specifier. Valid specifiers include d(short date pattern), D(long date pattern), f(long date/short time pattern), F(long date/time pattern), g(general short date/time pattern), G(general short date/long time pattern), r or R(RFC1123 pattern), s(sortable date/time pattern), t(short time pattern), T(long time pattern), file(Windows file time), MM/dd/yy, etc.' /><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='String representation of the modified date and time.'/></rsb:info>";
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
        // The defaults are interval Minute and amount 1, and StringUtil.tQ and StringUtil.tk
        // receive the same values as fallbacks.
        string interval = "Minute";
        int amount = 1;
        string outputFormat = null;
        string inputFormat = null;
        if((strParams != null)) {
          if((strParams.Length > 0)) {
            interval = StringUtil.tQ(strParams[0], "Minute");
          }
          if((strParams.Length > 1)) {
            amount = StringUtil.tk(strParams[1], 1);
          }
          if((strParams.Length > 2)) {
            outputFormat = strParams[2];
          }
          if((strParams.Length > 3)) {
            inputFormat = strParams[3];
          }
          // An output format that StringUtil.vO accepts falls back to the input format. So
          // dateAdd(day, 3, "", MM/dd/yyyy) renders in the same pattern it parsed with. This
          // fallback sits inside the null check, but with a null array both formats are null
          // anyway.
          if((StringUtil.vO(outputFormat))) {
            outputFormat = inputFormat;
          }
        }

        // StringUtil.tt reads the attribute value with the optional input format, with
        // DateTimeParser.E() passed as its alternative.
        DateTimeParser date = StringUtil.tt(strTv, DateTimeParser.E(), inputFormat);
        // Lower-casing makes interval names case-insensitive, so YEAR, Year and year all match the
        // first branch.
        interval = interval.ToLower();
        // Each unit calls a different DateTimeParser member with amount: year v, month p, day j,
        // hour n, minute d, second K, millisecond m. Their return values are not used, and eJ is
        // then called on the same date object.
        if((interval.Equals("year"))) {
          date.v(amount);
        } else {
          if((interval.Equals("month"))) {
            date.p(amount);
          } else {
            if((interval.Equals("day"))) {
              date.j(amount);
            } else {
              if((interval.Equals("hour"))) {
                date.n(amount);
              } else {
                if((interval.Equals("minute"))) {
                  date.d(amount);
                } else {
                  if((interval.Equals("second"))) {
                    date.K(amount);
                  } else {
                    if((interval.Equals("millisecond"))) {
                      date.m(amount);
                    } else {
                      // This exception is thrown inside the try, so the catch below rewraps it
                      // through StringUtil.xB like every other failure.
                      throw new DetailedException(StringUtil.xf(this), "Wrong interval specified.");
                    }
                  }
                }
              }
            }
          }
        }

        return date.eJ(outputFormat);
      } catch(Exception ex) {
        throw new DetailedException(StringUtil.xf(this), StringUtil.xB(ex));
      }
    }
  }
}
