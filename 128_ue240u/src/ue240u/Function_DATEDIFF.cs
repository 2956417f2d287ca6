/*
 * Evaluates a three-argument DATEDIFF call made of a date-part name followed by a start value and
 * an end value. Both date arguments are converted first. Then the lowercased date-part name is
 * looked up in a static alias table. The switch picks the unit code passed to SubtractFH, which is
 * called on the end value with the start value as its argument, and the result is returned
 * unchanged. Null dates return null, while unknown, microsecond and nanosecond parts throw.
 */
using EvdeFen.EpicorERP;
using System;
using System.Collections.Generic;
using System.Data;

namespace ue240u
{
  class Function_DATEDIFF : ue240u.Clr
  {
    /// <summary>
    /// Shared alias table with lowercase keys, filled once by the static constructor. Adding a key
    /// that already exists throws during type initialization.
    /// </summary>
    static Dictionary<string, Function_DATEDIFF.DatePart> c_DatePartDictionary = new Dictionary<string, Function_DATEDIFF.DatePart>();

    static Function_DATEDIFF() {
        c_DatePartDictionary.Add("year", Function_DATEDIFF.DatePart.Year);
        c_DatePartDictionary.Add("yy", Function_DATEDIFF.DatePart.Year);
        c_DatePartDictionary.Add("yyyy", Function_DATEDIFF.DatePart.Year);
        c_DatePartDictionary.Add("quarter", Function_DATEDIFF.DatePart.Quarter);
        c_DatePartDictionary.Add("qq", Function_DATEDIFF.DatePart.Quarter);
        c_DatePartDictionary.Add("q", Function_DATEDIFF.DatePart.Quarter);
        c_DatePartDictionary.Add("month", Function_DATEDIFF.DatePart.Month);
        c_DatePartDictionary.Add("mm", Function_DATEDIFF.DatePart.Month);
        c_DatePartDictionary.Add("m", Function_DATEDIFF.DatePart.Month);
        c_DatePartDictionary.Add("dayofyear", Function_DATEDIFF.DatePart.DayOfYear);
        c_DatePartDictionary.Add("dy", Function_DATEDIFF.DatePart.DayOfYear);
        c_DatePartDictionary.Add("y", Function_DATEDIFF.DatePart.DayOfYear);
        c_DatePartDictionary.Add("day", Function_DATEDIFF.DatePart.Day);
        c_DatePartDictionary.Add("dd", Function_DATEDIFF.DatePart.Day);
        c_DatePartDictionary.Add("d", Function_DATEDIFF.DatePart.Day);
        c_DatePartDictionary.Add("week", Function_DATEDIFF.DatePart.Week);
        c_DatePartDictionary.Add("wk", Function_DATEDIFF.DatePart.Week);
        c_DatePartDictionary.Add("ww", Function_DATEDIFF.DatePart.Week);
        c_DatePartDictionary.Add("weekday", Function_DATEDIFF.DatePart.WeekDay);
        c_DatePartDictionary.Add("dw", Function_DATEDIFF.DatePart.WeekDay);
        c_DatePartDictionary.Add("hour", Function_DATEDIFF.DatePart.Hour);
        c_DatePartDictionary.Add("hh", Function_DATEDIFF.DatePart.Hour);
        c_DatePartDictionary.Add("minute", Function_DATEDIFF.DatePart.Minute);
        c_DatePartDictionary.Add("mi", Function_DATEDIFF.DatePart.Minute);
        c_DatePartDictionary.Add("n", Function_DATEDIFF.DatePart.Minute);
        c_DatePartDictionary.Add("second", Function_DATEDIFF.DatePart.Second);
        c_DatePartDictionary.Add("ss", Function_DATEDIFF.DatePart.Second);
        c_DatePartDictionary.Add("s", Function_DATEDIFF.DatePart.Second);
        c_DatePartDictionary.Add("millisecond", Function_DATEDIFF.DatePart.MilliSecond);
        c_DatePartDictionary.Add("ms", Function_DATEDIFF.DatePart.MilliSecond);
        c_DatePartDictionary.Add("microsecond", Function_DATEDIFF.DatePart.MicroSecond);
        c_DatePartDictionary.Add("mcs", Function_DATEDIFF.DatePart.MicroSecond);
        c_DatePartDictionary.Add("nanosecond", Function_DATEDIFF.DatePart.NanoSecond);
        c_DatePartDictionary.Add("ns", Function_DATEDIFF.DatePart.NanoSecond);
    }
    public Function_DATEDIFF()
      : base("DATEDIFF", 12, 3, 3)
    {
    }

    public override object Evaluate(CNH a_ConnectionNativeHandle, object[] a_args)
    {
      Validate(a_args);
      // The date nulls are checked before the date part, so a null date returns null even when the
      // date part is missing or unknown.
      if (IsArgNull(a_args[1]) || IsArgNull(a_args[2])) {
        return null;
      }
      object[] objArray = a_args;
      // Both dates are converted before the date part is examined, so a conversion failure
      // surfaces ahead of any date-part error. Each conversion receives a new FH(0L) as its
      // fallback.
      FH fh1 = K.ConvertSqlValueToFH(objArray[1], new FH(0L));
      objArray = a_args;
      FH fh2 = K.ConvertSqlValueToFH(objArray[2], new FH(0L));
      // Parameter 0 is the date part
      if (IsArgNull(a_args[0]))
        throw Res.CreateException("Function", Res.GetString("The first parameter of function [{0}] is invalid, please make sure the first parameter is quoted.", new object[0]), new object[] { GetName() });
      // Lowercasing lets "MONTH" or "Mm" match the lowercase keys. An unmatched name stays Unknown
      // and falls to the default branch.
      string name = K.StringValue(a_args[0], "").ToLower();
      ue240u.Function_DATEDIFF.DatePart datePart = ue240u.Function_DATEDIFF.DatePart.Unknown;
      if (c_DatePartDictionary.ContainsKey(name))
        datePart = c_DatePartDictionary[name];
      switch (datePart)
      {
        case ue240u.Function_DATEDIFF.DatePart.Year:
          // The end value is the receiver and the start value the argument, so swapping the two
          // date arguments changes which side is subtracted. Each date part maps to its own unit
          // code in this switch.
          return (object)fh2.SubtractFH(fh1, 8);
        case ue240u.Function_DATEDIFF.DatePart.Quarter:
          return (object)fh2.SubtractFH(fh1, 7);
        case ue240u.Function_DATEDIFF.DatePart.Month:
          return (object)fh2.SubtractFH(fh1, 6);
        // Day of year, day and weekday share unit code 0 and therefore give the same result for
        // the same pair of dates.
        case ue240u.Function_DATEDIFF.DatePart.DayOfYear:
        case ue240u.Function_DATEDIFF.DatePart.Day:
        case ue240u.Function_DATEDIFF.DatePart.WeekDay:
          return (object)fh2.SubtractFH(fh1, 0);
        case ue240u.Function_DATEDIFF.DatePart.Week:
          return (object)fh2.SubtractFH(fh1, 5);
        case ue240u.Function_DATEDIFF.DatePart.Hour:
          return (object)fh2.SubtractFH(fh1, 1);
        case ue240u.Function_DATEDIFF.DatePart.Minute:
          return (object)fh2.SubtractFH(fh1, 2);
        case ue240u.Function_DATEDIFF.DatePart.Second:
          return (object)fh2.SubtractFH(fh1, 3);
        case ue240u.Function_DATEDIFF.DatePart.MilliSecond:
          return (object)fh2.SubtractFH(fh1, 4);
        case ue240u.Function_DATEDIFF.DatePart.MicroSecond:
          throw Res.CreateException("Function", Res.GetString("Microsecond is not yet supported.", new object[0]), new object[0]);
        case Function_DATEDIFF.DatePart.NanoSecond:
          throw Res.CreateException("Function", Res.GetString("Nanosecond is not yet supported.", new object[0]), new object[0]);
        default:
          throw Res.CreateException("Function", Res.GetString("Invalid date part string [{0}],", new object[] {
            name
          }), new object[0]);
      }
    }

    /// <summary>
    /// The numeric values of these members are not the unit codes. The switch translates each
    /// member to its code, for example Year (1) to 8.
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
