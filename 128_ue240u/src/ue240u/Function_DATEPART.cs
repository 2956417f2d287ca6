/*
 * Evaluates DATEPART with a date-part name, a date, and an optional first-day-of-week number from
 * 1 to 7. The lowercased name is looked up in a static alias table that also covers tzoffset and
 * three ISO parts. The date is either taken as is or converted from its string form. The first-day
 * number is validated and then shifted onto a Sunday-is-1 scale that both the week and weekday
 * cases use. Most parts return ints, but the week part returns a string.
 */
using EvdeFen.EpicorERP;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;

namespace ue240u
{
  class Function_DATEPART : ue240u.Clr
  {
    /// <summary>
    /// Shared lowercase alias table, filled once by the static constructor. Several ISO week
    /// spellings all map to ISO_Week, and a repeated key would fail type initialization.
    /// </summary>
    static Dictionary<string, Function_DATEPART.DatePart> c_datePartDictionary = new Dictionary<string, Function_DATEPART.DatePart>();

    static Function_DATEPART() {
        c_datePartDictionary.Add("year", Function_DATEPART.DatePart.Year);
        c_datePartDictionary.Add("yy", Function_DATEPART.DatePart.Year);
        c_datePartDictionary.Add("yyyy", Function_DATEPART.DatePart.Year);
        c_datePartDictionary.Add("quarter", Function_DATEPART.DatePart.Quarter);
        c_datePartDictionary.Add("qq", Function_DATEPART.DatePart.Quarter);
        c_datePartDictionary.Add("q", Function_DATEPART.DatePart.Quarter);
        c_datePartDictionary.Add("month", Function_DATEPART.DatePart.Month);
        c_datePartDictionary.Add("mm", Function_DATEPART.DatePart.Month);
        c_datePartDictionary.Add("m", Function_DATEPART.DatePart.Month);
        c_datePartDictionary.Add("dayofyear", Function_DATEPART.DatePart.DayOfYear);
        c_datePartDictionary.Add("dy", Function_DATEPART.DatePart.DayOfYear);
        c_datePartDictionary.Add("y", Function_DATEPART.DatePart.DayOfYear);
        c_datePartDictionary.Add("day", Function_DATEPART.DatePart.Day);
        c_datePartDictionary.Add("dd", Function_DATEPART.DatePart.Day);
        c_datePartDictionary.Add("d", Function_DATEPART.DatePart.Day);
        c_datePartDictionary.Add("week", Function_DATEPART.DatePart.Week);
        c_datePartDictionary.Add("wk", Function_DATEPART.DatePart.Week);
        c_datePartDictionary.Add("ww", Function_DATEPART.DatePart.Week);
        c_datePartDictionary.Add("weekday", Function_DATEPART.DatePart.WeekDay);
        c_datePartDictionary.Add("dw", Function_DATEPART.DatePart.WeekDay);
        c_datePartDictionary.Add("hour", Function_DATEPART.DatePart.Hour);
        c_datePartDictionary.Add("hh", Function_DATEPART.DatePart.Hour);
        c_datePartDictionary.Add("minute", Function_DATEPART.DatePart.Minute);
        c_datePartDictionary.Add("mi", Function_DATEPART.DatePart.Minute);
        c_datePartDictionary.Add("n", Function_DATEPART.DatePart.Minute);
        c_datePartDictionary.Add("second", Function_DATEPART.DatePart.Second);
        c_datePartDictionary.Add("ss", Function_DATEPART.DatePart.Second);
        c_datePartDictionary.Add("s", Function_DATEPART.DatePart.Second);
        c_datePartDictionary.Add("millisecond", Function_DATEPART.DatePart.MilliSecond);
        c_datePartDictionary.Add("ms", Function_DATEPART.DatePart.MilliSecond);
        c_datePartDictionary.Add("microsecond", Function_DATEPART.DatePart.MicroSecond);
        c_datePartDictionary.Add("mcs", Function_DATEPART.DatePart.MicroSecond);
        c_datePartDictionary.Add("nanosecond", Function_DATEPART.DatePart.NanoSecond);
        c_datePartDictionary.Add("ns", Function_DATEPART.DatePart.NanoSecond);
        c_datePartDictionary.Add("tzoffset", Function_DATEPART.DatePart.TZoffset);
        c_datePartDictionary.Add("tz", Function_DATEPART.DatePart.TZoffset);
        c_datePartDictionary.Add("iso_week", Function_DATEPART.DatePart.ISO_Week);
        c_datePartDictionary.Add("isowk", Function_DATEPART.DatePart.ISO_Week);
        c_datePartDictionary.Add("isoww", Function_DATEPART.DatePart.ISO_Week);
        c_datePartDictionary.Add("isoweek", Function_DATEPART.DatePart.ISO_Week);
        c_datePartDictionary.Add("isodow", Function_DATEPART.DatePart.ISO_Dow);
        c_datePartDictionary.Add("isoyear", Function_DATEPART.DatePart.ISO_Year);
    }

    public Function_DATEPART()
      : base("DATEPART", 11, 2, 3)
    {
    }

    public override object Evaluate(CNH a_ConnectionNativeHandle, object[] a_args)
    {
        Validate(a_args);
      // The date part is checked before the date, so a null or empty date part throws even when
      // the date is null.
      if (IsArgNull(a_args[0]) || K.StringValue(a_args[0], null).Length == 0) {
        throw Res.CreateException("Function", Res.GetString("The date part cannot be null.", new object[0]), new object[0]);
      }
      string datePartString = K.StringValue(a_args[0], null).ToLower();
      if (IsArgNull(a_args[1])) {
        return null;
      }
      FH date;
      // A value that is already an FH is used directly. Anything else goes through its string
      // form, and an empty string returns null instead of being converted.
      if (a_args[1] is FH) {
        date = (FH)a_args[1];
      } else {
        string value = K.StringValue(a_args[1], null);
        if (System.String.IsNullOrEmpty(value)) {
	    return null;
        }
        date = K.ConvertSqlValueToFH(value, new FH());
      }
      string firstWeekDayParameterValue = "";

      // The third argument is read only when it was supplied. Otherwise the empty string keeps the
      // default below.
      if (a_args.Length > 2) {
        firstWeekDayParameterValue = K.StringValue(a_args[2], null);
      }

      int datefirst = 7; // Sunday is the first day of week in default date format (US English)
      bool tryResult = false;
      try {
        // An empty or null third argument keeps the default of 7. Text that is not an integer
        // makes Parse throw, and the catch turns that into the same error as an out-of-range
        // number such as 0 or 8.
        if (firstWeekDayParameterValue != null && firstWeekDayParameterValue.Length > 0) {
          datefirst = System.Int32.Parse(firstWeekDayParameterValue);
        }
        if (datefirst >= 1 && datefirst <= 7) {
          tryResult = true;
        }
      } catch {
        tryResult = false;
      }
      if (!(tryResult)) {
        throw Res.CreateException("Function", Res.GetString("The datefirst parameter must be an integer from 1 to 7.", new object[0]), new object[0]);
      }

      // Shifts the 1..7 input onto a scale where Sunday is 1. Input 7 gives 7 % 7 + 1 = 1, input 1
      // gives 2, and input 6 gives 7, so every valid input stays within 1..7.
      datefirst = datefirst % 7 + 1;
      ue240u.Function_DATEPART.DatePart datePart = ue240u.Function_DATEPART.DatePart.Unknown;
      if (c_datePartDictionary.ContainsKey(datePartString))
        datePart = c_datePartDictionary[datePartString];
      switch (datePart)
      {
        case ue240u.Function_DATEPART.DatePart.Year:
          return (object)date.GetYear();
        case ue240u.Function_DATEPART.DatePart.Quarter:
          return (object)((date.GetMonth() - 1) / 3 + 1);
        case ue240u.Function_DATEPART.DatePart.Month:
          return (object)date.GetMonth();
        case ue240u.Function_DATEPART.DatePart.DayOfYear:
          return (object)date.GetDayOfYear();
        case ue240u.Function_DATEPART.DatePart.Day:
          return (object)date.GetDay();
        case ue240u.Function_DATEPART.DatePart.Week:
	  // The value datefirst - 1 is cast to DayOfWeek, so the default gives DayOfWeek.Sunday (0)
	  // and input 1 gives Monday (1). The current culture's calendar is used with the FirstDay
	  // rule. This case returns the week number as a string.
	  return (object)("" + System.Globalization.CultureInfo.CurrentCulture.Calendar.GetWeekOfYear(date.GetDotNetDateTime(), CalendarWeekRule.FirstDay, (DayOfWeek)(datefirst - 1)));
        case ue240u.Function_DATEPART.DatePart.WeekDay:
          int dayOfWeekIt = date.GetDayOfWeek() + 1; // Use 1 based instead of 0 based
          // Rotates the weekday so that datefirst becomes 1. With datefirst 2, a day numbered 2
          // gives 2 - 2 + 1 = 1, and a day numbered 1 wraps to 1 - 2 + 8 = 7.
          if (dayOfWeekIt >= datefirst) {
            return (object)(dayOfWeekIt - datefirst + 1);
          } else {
            return (object)(dayOfWeekIt - datefirst + 8);
          }
        case ue240u.Function_DATEPART.DatePart.Hour:
          return (object)date.GetHour();
        case ue240u.Function_DATEPART.DatePart.Minute:
          return (object)date.GetMin();
        case ue240u.Function_DATEPART.DatePart.Second:
          return (object)date.GetSec();
        case ue240u.Function_DATEPART.DatePart.MilliSecond:
          return (object)date.GetMilliSec();
        case ue240u.Function_DATEPART.DatePart.MicroSecond:
        case ue240u.Function_DATEPART.DatePart.NanoSecond:
          // Microsecond and nanosecond parse the value's empty-pattern text as an int, with 0 as
          // the fallback.
          return Utility.IntValue(date.ToString(""), 0);
        case ue240u.Function_DATEPART.DatePart.TZoffset:
          throw Res.CreateException("Function", Res.GetString("TZoffset is not yet supported.", new object[0]), new object[0]);
        case ue240u.Function_DATEPART.DatePart.ISO_Week:
          // The ISO cases ignore datefirst entirely and return what the ISO getters produce.
          return (object)date.GetISOWeekOfYear();
        case ue240u.Function_DATEPART.DatePart.ISO_Dow:
          return (object)date.GetISODayOfWeek();
        case ue240u.Function_DATEPART.DatePart.ISO_Year:
          return (object)date.GetISOWeekYear();
        default:
          throw Res.CreateException("Function", Res.GetString("Invalid date-part string.", new object[0]), new object[0]);
      }
    }

    /// <summary>
    /// Unknown is the starting value when the lowercased name is missing from the alias table.
    /// </summary>
    enum DatePart {
      Unknown,
      Year,
      Quarter,
      Month,
      DayOfYear,
      Day,
      Week,
      WeekDay,
      Hour,
      Minute,
      Second,
      MilliSecond,
      MicroSecond,
      NanoSecond,
      TZoffset,
      ISO_Week,
      ISO_Dow,
      ISO_Year
    }
  }
}
