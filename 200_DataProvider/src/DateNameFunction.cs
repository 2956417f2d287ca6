/*
 * Implements DATENAME, which returns one part of a date as a string. The part name is required and
 * lower-cased for lookup in a static alias map that also has tzoffset. The date is turned into
 * text and then converted with Functions.ToDate. Most parts give their number through
 * Convert.ToString, while month and weekday give the formatted names "MMMM" and "dddd". tzoffset
 * and any unhandled part throw.
 */
using System;

namespace DataProvider {
  
  
  internal class DateNameFunction : ScalarFunction {
    
    /// <summary>
    /// Shared alias map filled once by the static constructor. It adds "tzoffset" and "tz" to the
    /// set DATEADD uses.
    /// </summary>
    private static KeyValueMap<string, DatePart> DateParts;
    
    public DateNameFunction() :
        base("DATENAME", 16, 2, 2) {
    }
    
    static DateNameFunction() {
      DateParts = new KeyValueMap<string, DatePart>();
      DateParts.Add("year", DatePart.year);
      DateParts.Add("yy", DatePart.year);
      DateParts.Add("yyyy", DatePart.year);
      DateParts.Add("quarter", DatePart.quarter);
      DateParts.Add("qq", DatePart.quarter);
      DateParts.Add("q", DatePart.quarter);
      DateParts.Add("month", DatePart.month);
      DateParts.Add("mm", DatePart.month);
      DateParts.Add("m", DatePart.month);
      DateParts.Add("dayofyear", DatePart.dayofyear);
      DateParts.Add("dy", DatePart.dayofyear);
      DateParts.Add("y", DatePart.dayofyear);
      DateParts.Add("day", DatePart.day);
      DateParts.Add("dd", DatePart.day);
      DateParts.Add("d", DatePart.day);
      DateParts.Add("week", DatePart.week);
      DateParts.Add("wk", DatePart.week);
      DateParts.Add("ww", DatePart.week);
      DateParts.Add("weekday", DatePart.weekday);
      DateParts.Add("dw", DatePart.weekday);
      DateParts.Add("hour", DatePart.hour);
      DateParts.Add("hh", DatePart.hour);
      DateParts.Add("minute", DatePart.minute);
      DateParts.Add("mi", DatePart.minute);
      DateParts.Add("n", DatePart.minute);
      DateParts.Add("second", DatePart.second);
      DateParts.Add("ss", DatePart.second);
      DateParts.Add("s", DatePart.second);
      DateParts.Add("millisecond", DatePart.millisecond);
      DateParts.Add("ms", DatePart.millisecond);
      DateParts.Add("microsecond", DatePart.microsecond);
      DateParts.Add("mcs", DatePart.microsecond);
      DateParts.Add("nanosecond", DatePart.nanosecond);
      DateParts.Add("ns", DatePart.nanosecond);
      DateParts.Add("tzoffset", DatePart.tzoffset);
      DateParts.Add("tz", DatePart.tzoffset);
    }
    
    /// <summary>
    /// Reads args[0] as the part name and args[1] as the date.
    /// </summary>
    public override object Evaluate(FormulaContext context, object[] args) {
      ValidateArguments(args);
      string text;
      DateTimeParser date;
      DatePart part;
      object result;
      // The part name is checked before the date, so a missing or empty part throws even when the
      // date would have given null.
      bool ok = !IsTrueValue(args[0]) && (Functions.ToText(args[0], null).Length > 0);
      if (!ok) {
        throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("The date part cannot be null.", new object[0]), new object[0]);
      }
      // If IsTrueValue reports true for the date argument, the result is null.
      ok = !IsTrueValue(args[1]);
      if (!ok) {
        result = null;
      } else {
        // The date argument always goes through its text form before conversion, even when it is
        // already a date value.
        text = Functions.ToText(args[1], null);
        date = Functions.ToDate(text, new DateTimeParser());
        part = default(DatePart);
        // The lower-cased part text is looked up. An unknown name leaves part at
        // default(DatePart).
        ok = !DateParts.ContainsKey(Functions.ToText(args[0], null).ToLower());
        if (!ok) {
          part = DateParts.Get(Functions.ToText(args[0], null).ToLower());
        }
        DatePart selected = part;
        switch (selected) {
          case DatePart.year:
            result = Convert.ToString(date.GetYear());
            break;
          case DatePart.quarter:
            // The quarter comes from the month number: month 8 gives (8 - 1) / 3 + 1, which is 2 +
            // 1, so "3".
            result = Convert.ToString(((date.GetMonth() - 1) / 3 + 1));
            break;
          case DatePart.month:
            result = date.Format("MMMM");
            break;
          case DatePart.dayofyear:
            result = Convert.ToString(date.GetDayOfYear());
            break;
          case DatePart.day:
            result = Convert.ToString(date.GetDay());
            break;
          case DatePart.week:
            // A new GregorianCalendar is used with the FirstDay rule and Sunday as the first day,
            // so the week containing January 1 is week 1 whatever the culture.
            result = Convert.ToString(new System.Globalization.GregorianCalendar().GetWeekOfYear(date.ToDateTime(), System.Globalization.CalendarWeekRule.FirstDay, System.DayOfWeek.Sunday));
            break;
          case DatePart.weekday:
            result = date.Format("dddd");
            break;
          case DatePart.hour:
            result = Convert.ToString(date.GetHour());
            break;
          case DatePart.minute:
            result = Convert.ToString(date.GetMinute());
            break;
          case DatePart.second:
            result = Convert.ToString(date.GetSecond());
            break;
          case DatePart.millisecond:
            result = Convert.ToString(date.GetMillisecond());
            break;
          case DatePart.microsecond:
            // Microsecond and nanosecond both return the date formatted with an empty pattern
            // rather than a number.
            result = date.Format("");
            break;
          case DatePart.nanosecond:
            result = date.Format("");
            break;
          case DatePart.tzoffset:
            // tzoffset is accepted by the map but throws here as not supported.
            throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("TZoffset is not yet supported.", new object[0]), new object[0]);
          default:
            throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("Invalid date-part string.", new object[0]), new object[0]);
        }
      }
      return result;
    }
  }
}
