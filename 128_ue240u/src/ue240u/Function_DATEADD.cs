/*
 * Evaluates a three-argument DATEADD call, where the first argument names a date part, the second
 * is a signed amount and the third is a date value. The static constructor fills an alias table
 * once. Evaluate lowercases the date-part text, looks it up in that table, and runs the matching
 * Add* call on the value converted from the third argument, then returns that value. A null amount
 * or date yields null, while unknown, microsecond and nanosecond parts raise an exception.
 */
using EvdeFen.EpicorERP;
using System;
using System.Collections.Generic;
using System.Data;

namespace ue240u
{
  class Function_DATEADD : ue240u.Clr
  {
    /// <summary>
    /// Alias table shared by every instance and filled only by the static constructor. Keys are
    /// lowercase, so any lookup must lowercase its input first. Dictionary.Add throws on a repeated
    /// key, so adding an alias that is already present makes the type fail to initialize.
    /// </summary>
    static Dictionary<string, Function_DATEADD.DatePart> c_DatePartDictionary = new Dictionary<string, Function_DATEADD.DatePart>();

    /// <summary>
    /// Several aliases can map to one member: "year", "yy" and "yyyy" all resolve to Year.
    /// </summary>
    static Function_DATEADD() {
        c_DatePartDictionary.Add("year", Function_DATEADD.DatePart.Year);
        c_DatePartDictionary.Add("yy", Function_DATEADD.DatePart.Year);
        c_DatePartDictionary.Add("yyyy", Function_DATEADD.DatePart.Year);
        c_DatePartDictionary.Add("quarter", Function_DATEADD.DatePart.Quarter);
        c_DatePartDictionary.Add("qq", Function_DATEADD.DatePart.Quarter);
        c_DatePartDictionary.Add("q", Function_DATEADD.DatePart.Quarter);
        c_DatePartDictionary.Add("month", Function_DATEADD.DatePart.Month);
        c_DatePartDictionary.Add("mm", Function_DATEADD.DatePart.Month);
        c_DatePartDictionary.Add("m", Function_DATEADD.DatePart.Month);
        c_DatePartDictionary.Add("dayofyear", Function_DATEADD.DatePart.DayOfYear);
        c_DatePartDictionary.Add("dy", Function_DATEADD.DatePart.DayOfYear);
        c_DatePartDictionary.Add("y", Function_DATEADD.DatePart.DayOfYear);
        c_DatePartDictionary.Add("day", Function_DATEADD.DatePart.Day);
        c_DatePartDictionary.Add("dd", Function_DATEADD.DatePart.Day);
        c_DatePartDictionary.Add("d", Function_DATEADD.DatePart.Day);
        c_DatePartDictionary.Add("week", Function_DATEADD.DatePart.Week);
        c_DatePartDictionary.Add("wk", Function_DATEADD.DatePart.Week);
        c_DatePartDictionary.Add("ww", Function_DATEADD.DatePart.Week);
        c_DatePartDictionary.Add("weekday", Function_DATEADD.DatePart.WeekDay);
        c_DatePartDictionary.Add("dw", Function_DATEADD.DatePart.WeekDay);
        c_DatePartDictionary.Add("hour", Function_DATEADD.DatePart.Hour);
        c_DatePartDictionary.Add("hh", Function_DATEADD.DatePart.Hour);
        c_DatePartDictionary.Add("minute", Function_DATEADD.DatePart.Minute);
        c_DatePartDictionary.Add("mi", Function_DATEADD.DatePart.Minute);
        c_DatePartDictionary.Add("n", Function_DATEADD.DatePart.Minute);
        c_DatePartDictionary.Add("second", Function_DATEADD.DatePart.Second);
        c_DatePartDictionary.Add("ss", Function_DATEADD.DatePart.Second);
        c_DatePartDictionary.Add("s", Function_DATEADD.DatePart.Second);
        c_DatePartDictionary.Add("millisecond", Function_DATEADD.DatePart.MilliSecond);
        c_DatePartDictionary.Add("ms", Function_DATEADD.DatePart.MilliSecond);
        c_DatePartDictionary.Add("microsecond", Function_DATEADD.DatePart.MicroSecond);
        c_DatePartDictionary.Add("mcs", Function_DATEADD.DatePart.MicroSecond);
        c_DatePartDictionary.Add("nanosecond", Function_DATEADD.DatePart.NanoSecond);
        c_DatePartDictionary.Add("ns", Function_DATEADD.DatePart.NanoSecond);
    }

    public Function_DATEADD() : base("DATEADD", 6, 3, 3)
    {
    }
    /// <summary>
    /// One entry per argument position, in order. GetParameterCategories hands out this same array
    /// instance on every call, so a caller that changed it would change it for all callers.
    /// </summary>
    static int[] c_RequiredArgs = new int[] {
      -99,
      -99,
      6
    };

    public override int[] GetParameterCategories()
    {
      return c_RequiredArgs;
    }

    public override object Evaluate(CNH a_ConnectionNativeHandle, object[] a_args)
    {
      // Validate runs before any a_args element is indexed.
      Validate(a_args);
      // The null checks on amount and date come before the date-part check. A null amount with a
      // bad or null date part therefore returns null instead of throwing.
      if (IsArgNull(a_args[1]) || IsArgNull(a_args[2])) {
        return null;
      }
      // Parameter 0 is the date part
      if (IsArgNull(a_args[0]))
        throw Res.CreateException("Function", Res.GetString("The first parameter of function [{0}] is invalid, please make sure the first parameter is quoted.", new object[0]), new object[] { GetName() });
      // The amount falls back to 0 here. Most cases below cast it to int, while seconds and
      // milliseconds pass the full long.
      long number = K.SqlLongValue(a_args[1], 0);
      FH date = a_ConnectionNativeHandle.GetTypeConverter().ConvertSqlValueToFH(a_args[2], new FH());
      // Lowercasing makes the alias match case-insensitive: "YYYY" becomes "yyyy" and maps to
      // Year. A name not in the table leaves Unknown and reaches the default branch.
      string name = K.StringValue(a_args[0], "").ToLower();
      ue240u.Function_DATEADD.DatePart datePart = ue240u.Function_DATEADD.DatePart.Unknown;
      if (c_DatePartDictionary.ContainsKey(name))
        datePart = c_DatePartDictionary[name];
      switch (datePart)
      {
        case ue240u.Function_DATEADD.DatePart.Year:
          date.AddYear((int)number);
          break;
        case ue240u.Function_DATEADD.DatePart.Quarter:
          // Quarters are applied as months, so an amount of 2 adds 6 months.
          date.AddMonth((int)number * 3);
          break;
        case ue240u.Function_DATEADD.DatePart.Month:
          date.AddMonth((int)number);
          break;
        // Day of year, day and weekday all add whole days and so behave identically here.
        case ue240u.Function_DATEADD.DatePart.DayOfYear:
        case ue240u.Function_DATEADD.DatePart.Day:
        case ue240u.Function_DATEADD.DatePart.WeekDay:
          date.AddDay((int)number);
          break;
        case ue240u.Function_DATEADD.DatePart.Week:
          // Weeks are applied as days, so an amount of -3 adds -21 days.
          date.AddDay(7 * (int)number);
          break;
        case ue240u.Function_DATEADD.DatePart.Hour:
          date.AddHour((int)number);
          break;
        case ue240u.Function_DATEADD.DatePart.Minute:
          date.AddMin((int)number);
          break;
        case ue240u.Function_DATEADD.DatePart.Second:
          date.AddSec(number);
          break;
        case ue240u.Function_DATEADD.DatePart.MilliSecond:
          date.AddMilliSec(number);
          break;
        case ue240u.Function_DATEADD.DatePart.MicroSecond:
          // Microsecond and nanosecond parts are recognised aliases but always end in an
          // exception.
          throw Res.CreateException("Function", Res.GetString("Microsecond is not yet supported.", new object[0]), new object[0]);
        case ue240u.Function_DATEADD.DatePart.NanoSecond:
          throw Res.CreateException("Function", Res.GetString("Nanosecond is not yet supported.", new object[0]), new object[0]);
        default:
          throw Res.CreateException("Function", Res.GetString("Invalid date part string [{0}],", new object[]
          {
            name
          }), new object[0]);
      }
      // The Add* call works on the converted object itself, and that same object is returned.
      return date;
    }

    /// <summary>
    /// Unknown is the starting value when the lowercased name is not found in the alias table.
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
      NanoSecond
    }
  }
}
