/*
 * Evaluates a two-argument DATENAME call and returns the requested part of a date as text. The
 * date-part name must be non-empty. It is lowercased and looked up in a static alias table that
 * also accepts a tzoffset part. The date is converted through its string form. The switch then
 * either stringifies a numeric component or asks the value for a named format such as month or
 * weekday names. Unknown and tzoffset parts throw.
 */
using EvdeFen.EpicorERP;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;

namespace ue240u
{
  class Function_DATENAME : ue240u.Clr
  {
    /// <summary>
    /// Alias table with lowercase keys, shared across instances and filled once. A duplicate key
    /// passed to Add would stop the type from initializing.
    /// </summary>
    static Dictionary<string, Function_DATENAME.DatePart> c_DatePartDictionary = new Dictionary<string, Function_DATENAME.DatePart>();

    static Function_DATENAME() {
        c_DatePartDictionary.Add("year", Function_DATENAME.DatePart.Year);
        c_DatePartDictionary.Add("yy", Function_DATENAME.DatePart.Year);
        c_DatePartDictionary.Add("yyyy", Function_DATENAME.DatePart.Year);
        c_DatePartDictionary.Add("quarter", Function_DATENAME.DatePart.Quarter);
        c_DatePartDictionary.Add("qq", Function_DATENAME.DatePart.Quarter);
        c_DatePartDictionary.Add("q", Function_DATENAME.DatePart.Quarter);
        c_DatePartDictionary.Add("month", Function_DATENAME.DatePart.Month);
        c_DatePartDictionary.Add("mm", Function_DATENAME.DatePart.Month);
        c_DatePartDictionary.Add("m", Function_DATENAME.DatePart.Month);
        c_DatePartDictionary.Add("dayofyear", Function_DATENAME.DatePart.DayOfYear);
        c_DatePartDictionary.Add("dy", Function_DATENAME.DatePart.DayOfYear);
        c_DatePartDictionary.Add("y", Function_DATENAME.DatePart.DayOfYear);
        c_DatePartDictionary.Add("day", Function_DATENAME.DatePart.Day);
        c_DatePartDictionary.Add("dd", Function_DATENAME.DatePart.Day);
        c_DatePartDictionary.Add("d", Function_DATENAME.DatePart.Day);
        c_DatePartDictionary.Add("week", Function_DATENAME.DatePart.Week);
        c_DatePartDictionary.Add("wk", Function_DATENAME.DatePart.Week);
        c_DatePartDictionary.Add("ww", Function_DATENAME.DatePart.Week);
        c_DatePartDictionary.Add("weekday", Function_DATENAME.DatePart.WeekDay);
        c_DatePartDictionary.Add("dw", Function_DATENAME.DatePart.WeekDay);
        c_DatePartDictionary.Add("hour", Function_DATENAME.DatePart.Hour);
        c_DatePartDictionary.Add("hh", Function_DATENAME.DatePart.Hour);
        c_DatePartDictionary.Add("minute", Function_DATENAME.DatePart.Minute);
        c_DatePartDictionary.Add("mi", Function_DATENAME.DatePart.Minute);
        c_DatePartDictionary.Add("n", Function_DATENAME.DatePart.Minute);
        c_DatePartDictionary.Add("second", Function_DATENAME.DatePart.Second);
        c_DatePartDictionary.Add("ss", Function_DATENAME.DatePart.Second);
        c_DatePartDictionary.Add("s", Function_DATENAME.DatePart.Second);
        c_DatePartDictionary.Add("millisecond", Function_DATENAME.DatePart.MilliSecond);
        c_DatePartDictionary.Add("ms", Function_DATENAME.DatePart.MilliSecond);
        c_DatePartDictionary.Add("microsecond", Function_DATENAME.DatePart.MicroSecond);
        c_DatePartDictionary.Add("mcs", Function_DATENAME.DatePart.MicroSecond);
        c_DatePartDictionary.Add("nanosecond", Function_DATENAME.DatePart.NanoSecond);
        c_DatePartDictionary.Add("ns", Function_DATENAME.DatePart.NanoSecond);
        c_DatePartDictionary.Add("tzoffset", Function_DATENAME.DatePart.TZoffset);
        c_DatePartDictionary.Add("tz", Function_DATENAME.DatePart.TZoffset);
    }

    public Function_DATENAME()
      : base("DATENAME", 16, 2, 2)
    {
    }

    public override object Evaluate(CNH a_ConnectionNativeHandle, object[] a_args)
    {
      Validate(a_args);
      // Unlike DATEADD, the date part is checked before the date. A null or empty date part throws
      // even when the date argument is null.
      if (IsArgNull(a_args[0]) || K.StringValue(a_args[0], null).Length == 0)
        throw Res.CreateException("Function", Res.GetString("The date part cannot be null.", new object[0]), new object[0]);

      if (IsArgNull(a_args[1]))
      {
        return null;
      }
      // The date argument always goes through its string form before conversion, whatever its
      // original type was.
      string value = K.StringValue(a_args[1], null);
      FH dateTime = K.ConvertSqlValueToFH(value, new FH());
      ue240u.Function_DATENAME.DatePart datePart = ue240u.Function_DATENAME.DatePart.Unknown;
      // The lookup lowercases the name, so "WeekDay" matches "weekday". A miss leaves Unknown and
      // throws in the default branch.
      if (c_DatePartDictionary.ContainsKey(K.StringValue(a_args[0], null).ToLower()))
        datePart = c_DatePartDictionary[K.StringValue(a_args[0], null).ToLower()];
      switch (datePart)
      {
        case ue240u.Function_DATENAME.DatePart.Year:
          // Numeric components are returned as strings by concatenating with an empty string, not
          // as ints.
          return (object)("" + dateTime.GetYear());
        case ue240u.Function_DATENAME.DatePart.Quarter:
          // The quarter comes from the month using integer division: month 5 gives (5 - 1) / 3 + 1
          // = 2, and month 12 gives 11 / 3 + 1 = 4.
          return (object)("" + ((dateTime.GetMonth() - 1) / 3 + 1));
        case ue240u.Function_DATENAME.DatePart.Month:
          // Month and weekday come from the ToString patterns MMMM and dddd rather than from
          // numeric getters, so they yield names.
          return (object)dateTime.ToString("MMMM");
        case ue240u.Function_DATENAME.DatePart.DayOfYear:
          return (object)("" + dateTime.GetDayOfYear());
        case ue240u.Function_DATENAME.DatePart.Day:
          return (object)("" + dateTime.GetDay());
        case ue240u.Function_DATENAME.DatePart.Week:
          // The week number uses a fresh GregorianCalendar with the FirstDay rule and Sunday as
          // the first day. The week containing 1 January is week 1, and each following Sunday
          // starts a new week. No datefirst argument applies here.
          return (object)("" + new GregorianCalendar().GetWeekOfYear(dateTime.GetDotNetDateTime(), CalendarWeekRule.FirstDay, DayOfWeek.Sunday));
        case ue240u.Function_DATENAME.DatePart.WeekDay:
          return (object)dateTime.ToString("dddd");
        case ue240u.Function_DATENAME.DatePart.Hour:
          return (object)("" + dateTime.GetHour());
        case ue240u.Function_DATENAME.DatePart.Minute:
          return (object)("" + dateTime.GetMin());
        case ue240u.Function_DATENAME.DatePart.Second:
          return (object)("" + dateTime.GetSec());
        case ue240u.Function_DATENAME.DatePart.MilliSecond:
          return (object)("" + dateTime.GetMilliSec());
        case ue240u.Function_DATENAME.DatePart.MicroSecond:
        // Microsecond and nanosecond both return the value formatted with an empty pattern string.
        case ue240u.Function_DATENAME.DatePart.NanoSecond:
          return (object)dateTime.ToString("");
        case ue240u.Function_DATENAME.DatePart.TZoffset:
          throw Res.CreateException("Function", Res.GetString("TZoffset is not yet supported.", new object[0]), new object[0]);
        default:
          throw Res.CreateException("Function", Res.GetString("Invalid date-part string.", new object[0]), new object[0]);
      }
    }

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
      TZoffset
    }
  }
}
