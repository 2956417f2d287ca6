/*
 * Returns one part of a date as a value, with an optional third argument that sets the first day
 * of the week. Invoke first validates the date-part text and returns null for a date that
 * IsValidArgument or StringUtil.uu flags. It takes a DateTimeParameterValue argument as is or
 * converts text with pb. It then parses and checks the week-start setting before switching on the
 * part from the static alias table. The setting affects only Week and Weekday, and Week is
 * returned as text built by string.Concat.
 */
using System;
using System.Globalization;

namespace QueryRewriting
{
    /// <remarks> https://docs.microsoft.com/en-us/sql/t-sql/functions/datepart-transact-sql?view=sql-server-ver15 </remarks>
	internal class DatePartFunction : ScalarFunctionBase
    {
        /// <summary>
        /// Holds the DATENAME aliases plus the ISO week, ISO weekday and ISO year aliases.
        /// </summary>
        private static LookupTable<string, DatePart> dateParts;

        public DatePartFunction() : base("DATEPART", 11, 2, 3)
        {
        }

        static DatePartFunction()
        {
            dateParts = new LookupTable<string, DatePart>();
            dateParts.j("year", DatePart.Year);
            dateParts.j("yy", DatePart.Year);
            dateParts.j("yyyy", DatePart.Year);
            dateParts.j("quarter", DatePart.Quarter);
            dateParts.j("qq", DatePart.Quarter);
            dateParts.j("q", DatePart.Quarter);
            dateParts.j("month", DatePart.Month);
            dateParts.j("mm", DatePart.Month);
            dateParts.j("m", DatePart.Month);
            dateParts.j("dayofyear", DatePart.DayOfYear);
            dateParts.j("dy", DatePart.DayOfYear);
            dateParts.j("y", DatePart.DayOfYear);
            dateParts.j("day", DatePart.Day);
            dateParts.j("dd", DatePart.Day);
            dateParts.j("d", DatePart.Day);
            dateParts.j("week", DatePart.Week);
            dateParts.j("wk", DatePart.Week);
            dateParts.j("ww", DatePart.Week);
            dateParts.j("weekday", DatePart.Weekday);
            dateParts.j("dw", DatePart.Weekday);
            dateParts.j("hour", DatePart.Hour);
            dateParts.j("hh", DatePart.Hour);
            dateParts.j("minute", DatePart.Minute);
            dateParts.j("mi", DatePart.Minute);
            dateParts.j("n", DatePart.Minute);
            dateParts.j("second", DatePart.Second);
            dateParts.j("ss", DatePart.Second);
            dateParts.j("s", DatePart.Second);
            dateParts.j("millisecond", DatePart.Millisecond);
            dateParts.j("ms", DatePart.Millisecond);
            dateParts.j("microsecond", DatePart.Microsecond);
            dateParts.j("mcs", DatePart.Microsecond);
            dateParts.j("nanosecond", DatePart.Nanosecond);
            dateParts.j("ns", DatePart.Nanosecond);
            dateParts.j("tzoffset", DatePart.TzOffset);
            dateParts.j("tz", DatePart.TzOffset);
            dateParts.j("iso_week", DatePart.IsoWeek);
            dateParts.j("isowk", DatePart.IsoWeek);
            dateParts.j("isoww", DatePart.IsoWeek);
            dateParts.j("isoweek", DatePart.IsoWeek);
            dateParts.j("isodow", DatePart.IsoWeekday);
            dateParts.j("isoyear", DatePart.IsoYear);
        }

        public override object Invoke(EvaluationContext context, object[] args)
        {
            ValidateArgumentCount(args);
            // The date-part check runs before the date is examined: IsValidArgument being true, or
            // empty text, throws rather than returning null.
            bool flag = this.IsValidArgument(args[0]) || ScalarFunctionBase.ValueConverter.pn(args[0], null).Length <= 0;
            if (flag)
            {
                throw FunctionErrors.CreateException("Function", "Function '{0}': The date part cannot be null.", new object[]
                {
                    this.GetName()
                });
            }
            string text = ScalarFunctionBase.ValueConverter.pn(args[0], null).ToLower();
            bool flag2 = this.IsValidArgument(args[1]);
            object result;
            if (flag2)
            {
                result = null;
            }
            else
            {
                string text2;
                bool flag3;
                DateTimeParameterValue date;
                // A DateTimeParameterValue is used directly; only other values go through pn. When
                // StringUtil.uu is true for that text, the function returns null before the
                // week-start argument is read.
                if (args[1] is DateTimeParameterValue)
                {
                    date = (DateTimeParameterValue)args[1];
                }
                else
                {
                    text2 = ScalarFunctionBase.ValueConverter.pn(args[1], null);
                    flag3 = StringUtil.uu(text2);
                    if (flag3)
                    {
                        result = null;
                        return result;
                    }
                    date = ScalarFunctionBase.ValueConverter.pb(text2, new DateTimeParameterValue());
                }
                text2 = "";
                // The week-start argument is optional. With only two arguments, or when pn gives
                // null, num keeps its default of 7.
                flag3 = (args.Length > 2);
                if (flag3)
                {
                    text2 = ScalarFunctionBase.ValueConverter.pn(args[2], null);
                }
                int num = 7;
                bool flag4 = false;
                try
                {
                    // A parse failure such as "abc", "1.5" or an overflowing number is caught, and
                    // ends in the datefirst error just like a value outside 1..7.
                    flag3 = (text2 != null && text2.Length > 0);
                    if (flag3)
                    {
                        num = int.Parse(text2);
                    }
                    flag3 = (num < 1 || num > 7);
                    if (!flag3)
                    {
                        flag4 = true;
                    }
                }
                catch (Exception)
                {
                    flag4 = false;
                }
                flag3 = !flag4;
                if (flag3)
                {
                    throw FunctionErrors.CreateException("Function", "Function '{0}': The datefirst parameter must be an integer from 1 to 7.", new object[]
                    {
                        this.GetName()
                    });
                }
                // Converts the 1..7 setting into a start value whose predecessor is used as a
                // DayOfWeek. For example, 7 becomes 1 (Sunday), 1 becomes 2 (Monday), and 6
                // becomes 7 (Saturday).
                num = (num % 7 + 1);
                DatePart part = DatePart.None;
                bool flag5 = dateParts.ContainsKey(text);
                if (flag5)
                {
                    part = dateParts.t(text);
                }
                switch (part)
                {
                case DatePart.Year:
                    result = date.u();
                    return result;
                case DatePart.Quarter:
                    result = (date.v() - 1) / 3 + 1;
                    return result;
                case DatePart.Month:
                    result = date.v();
                    return result;
                case DatePart.DayOfYear:
                    result = date.ss();
                    return result;
                case DatePart.Day:
                    result = date.o();
                    return result;
                case DatePart.Week:
                    // Unlike DATENAME, this uses the current culture's calendar and the shifted
                    // week start; for example, a setting of 1 makes weeks begin on Monday.
                    result = string.Concat(CultureInfo.CurrentCulture.Calendar.GetWeekOfYear(date.sf(), CalendarWeekRule.FirstDay, (DayOfWeek)(num - 1)));
                    return result;
                case DatePart.Weekday:
                    {
                        // The result wraps into 1..7 when num2 and the start value are both in
                        // that range. For example, num2 = 3 with start 2 gives 3 - 2 + 1 = 2, and
                        // num2 = 1 with start 2 gives 1 - 2 + 8 = 7.
                        int num2 = date.k() + 1;
                        flag3 = (num2 >= num);
                        if (flag3)
                        {
                            result = num2 - num + 1;
                            return result;
                        }
                        result = num2 - num + 8;
                        return result;
                    }
                case DatePart.Hour:
                    result = date.sr();
                    return result;
                case DatePart.Minute:
                    result = date.sH();
                    return result;
                case DatePart.Second:
                    result = date.sI();
                    return result;
                case DatePart.Millisecond:
                    result = date.sp();
                    return result;
                case DatePart.Microsecond:
                    // Microsecond and Nanosecond both pass np("") and 0 to StringUtil.nJ, so they
                    // yield the same value.
                    result = StringUtil.nJ(date.np(""), 0);
                    return result;
                case DatePart.Nanosecond:
                    result = StringUtil.nJ(date.np(""), 0);
                    return result;
                case DatePart.TzOffset:
                    throw FunctionErrors.CreateException("Function", "Function '{0}': TZoffset is not yet supported.", new object[]
                    {
                        this.GetName()
                    });
                // The ISO parts come straight from sq(), D() and t() and ignore the week-start
                // setting.
                case DatePart.IsoWeek:
                    result = date.sq();
                    return result;
                case DatePart.IsoWeekday:
                    result = date.D();
                    return result;
                case DatePart.IsoYear:
                    result = date.t();
                    return result;
                // DatePart.None, the result of an unknown alias, lands here.
                default:
                    throw FunctionErrors.CreateException("Function", "Function '{0}': Invalid date-part string.", new object[]
                    {
                        this.GetName()
                    });
                }
            }
            return result;
        }
    }
}
