/*
 * Implements the SQL DATEPART function, which takes a part name, a date and an optional datefirst
 * value from 1 to 7 that sets the first day of the week. The alias map matches DATENAME's and adds
 * the iso_week aliases under code 14. Evaluate checks the part name, converts the date, parses and
 * range-checks datefirst, remaps it onto a scale where Sunday is 1, and then switches on the part
 * code. Numeric results come back as strings from string.Concat, not as integers.
 */
using System;
using System.Globalization;

namespace DataProvider
{
    class DatePartFunction : FunctionBase
    {
        /// <summary>
        /// Read-only after the static constructor, with lower-case keys. DATENAME keeps a separate
        /// map, so a new alias has to be added to both maps and to both switches.
        /// </summary>
        private static ColumnConverter datePartMap;

        public DatePartFunction()
            : base("DATEPART", 16, 2, 3)
        {
        }
        /// <summary>
        /// Same entries as DATENAME's map, plus three iso_week aliases mapped to code 14.
        /// </summary>
        static DatePartFunction() {
            DatePartFunction.datePartMap = new ColumnConverter();
            DatePartFunction.datePartMap.f("year", 0);
            DatePartFunction.datePartMap.f("yy", 0);
            DatePartFunction.datePartMap.f("yyyy", 0);
            DatePartFunction.datePartMap.f("quarter", 1);
            DatePartFunction.datePartMap.f("qq", 1);
            DatePartFunction.datePartMap.f("q", 1);
            DatePartFunction.datePartMap.f("month", 2);
            DatePartFunction.datePartMap.f("mm", 2);
            DatePartFunction.datePartMap.f("m", 2);
            DatePartFunction.datePartMap.f("dayofyear", 3);
            DatePartFunction.datePartMap.f("dy", 3);
            DatePartFunction.datePartMap.f("y", 3);
            DatePartFunction.datePartMap.f("day", 4);
            DatePartFunction.datePartMap.f("dd", 4);
            DatePartFunction.datePartMap.f("d", 4);
            DatePartFunction.datePartMap.f("week", 5);
            DatePartFunction.datePartMap.f("wk", 5);
            DatePartFunction.datePartMap.f("ww", 5);
            DatePartFunction.datePartMap.f("weekday", 6);
            DatePartFunction.datePartMap.f("dw", 6);
            DatePartFunction.datePartMap.f("hour", 7);
            DatePartFunction.datePartMap.f("hh", 7);
            DatePartFunction.datePartMap.f("minute", 8);
            DatePartFunction.datePartMap.f("mi", 8);
            DatePartFunction.datePartMap.f("n", 8);
            DatePartFunction.datePartMap.f("second", 9);
            DatePartFunction.datePartMap.f("ss", 9);
            DatePartFunction.datePartMap.f("s", 9);
            DatePartFunction.datePartMap.f("millisecond", 10);
            DatePartFunction.datePartMap.f("ms", 10);
            DatePartFunction.datePartMap.f("microsecond", 11);
            DatePartFunction.datePartMap.f("mcs", 11);
            DatePartFunction.datePartMap.f("nanosecond", 12);
            DatePartFunction.datePartMap.f("ns", 12);
            DatePartFunction.datePartMap.f("tzoffset", 13);
            DatePartFunction.datePartMap.f("tz", 13);
            DatePartFunction.datePartMap.f("iso_week", 14);
            DatePartFunction.datePartMap.f("isowk", 14);
            DatePartFunction.datePartMap.f("isoww", 14);
        }

        public override object Evaluate(object[] b) {
            ValidateParameters(b);

            if (! (b[0] != null && Converter.q(b[0], null).Length > 0)) {
                    throw SqlErrors.r("Function", SqlErrors.W("The date part cannot be null.", new object[]{}));
            }

            string datestr = Converter.q(b[1], null);
            // Stays empty when no third argument is passed, and the default datefirst of 7 then
            // applies.
            string weekdaystr = "";
            string datePart = Converter.q(b[0], null).ToLower();

            if (b.Length > 2) {
                weekdaystr = Converter.q(b[2], null);
            }

            DateFormatter d = Converter.Y(datestr, new DateFormatter());

            // The default 7 becomes 1 after the remap below, which means a Sunday-first week.
            int weekdayfirst = 7;
            bool dofFlag = false;

            // Non-numeric text (an int.Parse exception) and numbers outside 1–7 both leave dofFlag
            // false and lead to the same error below. Null or empty text keeps the default.
            try {
                if (weekdaystr != null && weekdaystr.Length > 0) {
                    weekdayfirst = int.Parse(weekdaystr);
                }

                if (weekdayfirst >= 1 && weekdayfirst <= 7) {
                    dofFlag = true;
                }

            } catch (Exception) {
                dofFlag = false;
            }

            if (! dofFlag) {
                throw SqlErrors.r("Function", SqlErrors.W("The datefirst parameter must be an integer from 1 to 7.", new object[]{}));
            }

            // The remap (n % 7) + 1 turns datefirst 7 into 1, 1 into 2, and so on up to 6 into 7,
            // which gives a 1-based weekday with Sunday as 1. Subtracting 1 yields the
            // System.DayOfWeek value; for example, datefirst 1 becomes 2, which gives
            // DayOfWeek.Monday.
            weekdayfirst = (weekdayfirst % 7) + 1;
            int partIndex = -1;

            if (DatePartFunction.datePartMap.ContainsKey(datePart)) {
                partIndex = (int)((int?)DatePartFunction.datePartMap.C(datePart));
            }

            switch (partIndex) {
                case 0:
                    return string.Concat(d.W());
                case 1:
                    return string.Concat(((d.q() - 1) / 3) + 1);
                case 2:
                    return string.Concat(d.q());
                case 3:
                    return string.Concat(d.B());
                case 4:
                    return string.Concat(d.I());
                case 5:
                    // Uses the current culture's calendar with the FirstDay rule, and the week
                    // starts on the weekday chosen by datefirst.
                    return string.Concat(CultureInfo.CurrentCulture.Calendar.GetWeekOfYear(d.tf(), System.Globalization.CalendarWeekRule.FirstDay, (System.DayOfWeek)(weekdayfirst-1)));
                case 6:
                    // The weekday is rebased so that the remapped weekdayfirst counts as 1, which
                    // keeps the result in the range 1–7 for dow values from 1 to 7. For example,
                    // dow 3 with weekdayfirst 2 gives 2, and dow 1 with weekdayfirst 2 gives 1 - 2
                    // + 8 = 7.
                    int dow = (d.p() + 1);
                    if (dow >= weekdayfirst) {
                        return string.Concat(dow - weekdayfirst + 1);
                    }
                    return string.Concat(dow - weekdayfirst + 8);
                case 7:
                    return string.Concat(d.td());
                case 8:
                    return string.Concat(d.tt());
                case 9:
                    return string.Concat(d.tA());
                case 10:
                    return string.Concat(d.tY());
                case 11:
                    return d.ss("!!!");
                case 12:
                    return d.ss("!!!");
                case 13:
                    throw SqlErrors.r("Function", SqlErrors.W("TZoffset is not yet supported.", new object[0]));
                case 14:
                    // Gives the same value as the week case for the same date and datefirst.
                    return string.Concat(CultureInfo.CurrentCulture.Calendar.GetWeekOfYear(d.tf(), System.Globalization.CalendarWeekRule.FirstDay, (System.DayOfWeek)(weekdayfirst-1)));
                default:
                    throw SqlErrors.r("Function", SqlErrors.W("Invalid date-part string.", new object[0]));
            }
        }
    }
}
