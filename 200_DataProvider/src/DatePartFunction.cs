/*
 * Implements DATEPART, which returns one part of a date, mostly as an integer. It takes an
 * optional third argument that sets the first day of the week. The part name is required and
 * lower-cased for a static alias map that also has tzoffset and ISO week, weekday and year
 * aliases. The date is used directly if it is a DateTimeParser and is otherwise converted from
 * text. The datefirst value is validated and remapped before the part switch, so it affects the
 * week and weekday results.
 */
using System;

namespace DataProvider {
  
  
  internal class DatePartFunction : ScalarFunction {
    
    /// <summary>
    /// Largest alias set of these functions: the DATENAME set plus "iso_week", "isowk", "isoww",
    /// "isoweek", "isodow" and "isoyear".
    /// </summary>
    private static KeyValueMap<string, DatePart> DateParts;
    
    public DatePartFunction() :
        base("DATEPART", 11, 2, 3) {
    }
    
    static DatePartFunction() {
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
      DateParts.Add("iso_week", DatePart.iso_week);
      DateParts.Add("isowk", DatePart.iso_week);
      DateParts.Add("isoww", DatePart.iso_week);
      DateParts.Add("isoweek", DatePart.iso_week);
      DateParts.Add("isodow", DatePart.isodow);
      DateParts.Add("isoyear", DatePart.isoyear);
    }
    
    /// <summary>
    /// Reads args[0] as the part name, args[1] as the date and, when present, args[2] as datefirst.
    /// </summary>
    public override object Evaluate(FormulaContext context, object[] args) {
      ValidateArguments(args);
      string partName;
      DateTimeParser date;
      string dateText;
      string dateFirstText;
      int dateFirst;
      bool valid;
      DatePart part;
      int dayOfWeek;
      object result;
      // A missing or empty part name throws before the date is looked at.
      bool ok = !IsTrueValue(args[0]) && (Functions.ToText(args[0], null).Length > 0);
      if (!ok) {
        throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("The date part cannot be null.", new object[0]), new object[0]);
      }
      partName = Functions.ToText(args[0], null).ToLower();
      ok = !IsTrueValue(args[1]);
      if (!ok) {
        result = null;
      } else {
        // A DateTimeParser argument is used as is. Anything else goes through its text form and
        // Functions.ToDate.
        ok = !(args[1] is DateTimeParser);
        if (!ok) {
          date = ((DateTimeParser)(args[1]));
        } else {
          dateText = Functions.ToText(args[1], null);
          ok = !StringUtil.IsNotEmpty(dateText);
          if (!ok) {
            return null;
          }
          date = Functions.ToDate(dateText, new DateTimeParser());
        }
        // datefirst is read only when a third argument exists. Otherwise the empty text keeps the
        // default of 7.
        dateFirstText = "";
        ok = args.Length <= 2;
        if (!ok) {
          dateFirstText = Functions.ToText(args[2], null);
        }
        dateFirst = 7;
        valid = false;
        // Non-numeric text makes Int32.Parse throw, which is caught here. It ends in the same
        // exception as an out-of-range value, so "abc", "0" and "8" are all rejected.
        try {
          ok = (dateFirstText == null) || !((dateFirstText.Length > 0));
          if (!ok) {
            dateFirst = Int32.Parse(dateFirstText);
          }
          ok = (dateFirst < 1) || ((dateFirst > 7));
          if (!ok) {
            valid = true;
          }
        }
        catch (Exception ) {
          valid = false;
        }
        ok = valid;
        if (!ok) {
          throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("The datefirst parameter must be an integer from 1 to 7.", new object[0]), new object[0]);
        }
        // This remaps datefirst 1 to 7 onto 2 to 7 and then 1. The default of 7 becomes 1, and 1
        // becomes 2.
        dateFirst = (dateFirst % 7) + 1;
        part = default(DatePart);
        ok = !DateParts.ContainsKey(partName);
        if (!ok) {
          part = DateParts.Get(partName);
        }
        // datefirst is validated before the part lookup, so a bad third argument throws even for
        // parts that never use it.
        DatePart selected = part;
        switch (selected) {
          case DatePart.year:
            result = date.GetYear();
            break;
          case DatePart.quarter:
            result = ((date.GetMonth() - 1) / 3 + 1);
            break;
          case DatePart.month:
            result = date.GetMonth();
            break;
          case DatePart.dayofyear:
            result = date.GetDayOfYear();
            break;
          case DatePart.day:
            result = date.GetDay();
            break;
          case DatePart.week:
            // The remapped value minus one is cast to DayOfWeek: the default of 7 becomes Sunday,
            // and datefirst 1 becomes Monday. Unlike the other numeric parts, this result is a
            // string.
            result = Convert.ToString(System.Globalization.CultureInfo.CurrentCulture.Calendar.GetWeekOfYear(date.ToDateTime(), System.Globalization.CalendarWeekRule.FirstDay, ((System.DayOfWeek)(dateFirst - 1))));
            break;
          case DatePart.weekday:
            // The weekday is counted from dateFirst. With the default, dateFirst is 1, so the
            // result is GetDayOfWeek() + 1. With datefirst 1 (dateFirst 2), a GetDayOfWeek() of 0
            // gives 1, which is below 2, so the result is 1 - 2 + 8 = 7.
            dayOfWeek = (date.GetDayOfWeek() + 1);
            ok = (dayOfWeek < dateFirst);
            if (!ok) {
              result = ((dayOfWeek - dateFirst) + 1);
            } else {
              result = ((dayOfWeek - dateFirst) + 8);
            }
            break;
          case DatePart.hour:
            result = date.GetHour();
            break;
          case DatePart.minute:
            result = date.GetMinute();
            break;
          case DatePart.second:
            result = date.GetSecond();
            break;
          case DatePart.millisecond:
            result = date.GetMillisecond();
            break;
          case DatePart.microsecond:
            // Microsecond and nanosecond convert the date's empty-pattern formatting to an int,
            // with 0 as the default argument.
            result = StringUtil.ToInt(date.Format(""), 0);
            break;
          case DatePart.nanosecond:
            result = StringUtil.ToInt(date.Format(""), 0);
            break;
          case DatePart.tzoffset:
            throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("TZoffset is not yet supported.", new object[0]), new object[0]);
          case DatePart.iso_week:
            // The ISO parts are taken directly from the date's own ISO getters and ignore
            // datefirst.
            result = date.GetIsoWeek();
            break;
          case DatePart.isodow:
            result = date.GetIsoDayOfWeek();
            break;
          case DatePart.isoyear:
            result = date.GetIsoYear();
            break;
          default:
            throw ErrorMessages2.CreateException("Function", ErrorMessages2.FormatMessage("Invalid date-part string.", new object[0]), new object[0]);
        }
      }
      return result;
    }
  }
}
