/*
 * Implements the SQL DATENAME function. The first argument names a date part and the second holds
 * the date. A static constructor fills one shared lookup from each accepted part name and alias to
 * an integer code from 0 to 13. Evaluate lower-cases the part name, looks up its code and switches
 * on it to build the answer from the DateFormatter made from the second argument. The month and
 * weekday cases return text from the "MMMM" and "dddd" patterns, while the numeric parts are
 * returned as strings built by string.Concat.
 */
using System;
using System.Globalization;

namespace DataProvider
{
    class DateNameFunction : FunctionBase
    {
        /// <summary>
        /// Filled once by the static constructor and only read afterwards. Its keys are all lower
        /// case, which is why Evaluate lower-cases the caller's part name before both lookups. Each
        /// value is the case label that Evaluate's switch uses for that part.
        /// </summary>
        private static ColumnConverter datePartMap;

        public DateNameFunction()
            : base("DATENAME", 16, 2, 2)
        {
        }
        /// <summary>
        /// Runs once before the type is first used, so every instance reads the complete map.
        /// Several aliases share one code: "yy" and "yyyy" both give 0 and "m" gives the month code
        /// 2, but "y" gives 3, the dayofyear code, not the year code.
        /// </summary>
        static DateNameFunction() {
            DateNameFunction.datePartMap = new ColumnConverter();
            DateNameFunction.datePartMap.f("year", 0);
            DateNameFunction.datePartMap.f("yy", 0);
            DateNameFunction.datePartMap.f("yyyy", 0);
            DateNameFunction.datePartMap.f("quarter", 1);
            DateNameFunction.datePartMap.f("qq", 1);
            DateNameFunction.datePartMap.f("q", 1);
            DateNameFunction.datePartMap.f("month", 2);
            DateNameFunction.datePartMap.f("mm", 2);
            DateNameFunction.datePartMap.f("m", 2);
            DateNameFunction.datePartMap.f("dayofyear", 3);
            DateNameFunction.datePartMap.f("dy", 3);
            DateNameFunction.datePartMap.f("y", 3);
            DateNameFunction.datePartMap.f("day", 4);
            DateNameFunction.datePartMap.f("dd", 4);
            DateNameFunction.datePartMap.f("d", 4);
            DateNameFunction.datePartMap.f("week", 5);
            DateNameFunction.datePartMap.f("wk", 5);
            DateNameFunction.datePartMap.f("ww", 5);
            DateNameFunction.datePartMap.f("weekday", 6);
            DateNameFunction.datePartMap.f("dw", 6);
            DateNameFunction.datePartMap.f("hour", 7);
            DateNameFunction.datePartMap.f("hh", 7);
            DateNameFunction.datePartMap.f("minute", 8);
            DateNameFunction.datePartMap.f("mi", 8);
            DateNameFunction.datePartMap.f("n", 8);
            DateNameFunction.datePartMap.f("second", 9);
            DateNameFunction.datePartMap.f("ss", 9);
            DateNameFunction.datePartMap.f("s", 9);
            DateNameFunction.datePartMap.f("millisecond", 10);
            DateNameFunction.datePartMap.f("ms", 10);
            DateNameFunction.datePartMap.f("microsecond", 11);
            DateNameFunction.datePartMap.f("mcs", 11);
            DateNameFunction.datePartMap.f("nanosecond", 12);
            DateNameFunction.datePartMap.f("ns", 12);
            DateNameFunction.datePartMap.f("tzoffset", 13);
            DateNameFunction.datePartMap.f("tz", 13);
        }

        public override object Evaluate(object[] b) {
            ValidateParameters(b);

            // A null or empty part name is rejected before the date is converted, so
            // DATENAME(NULL, date) raises this error instead of returning null.
            if (! (b[0] != null && Converter.q(b[0], null).Length > 0)) {
                throw SqlErrors.r("Function", SqlErrors.W("The date part cannot be null.", new object[]{}));
            }

            string datestr = Converter.q(b[1], null);
            DateFormatter d = Converter.Y(datestr, new DateFormatter());
            // Stays -1 when the lower-cased name is not in the map, which sends the switch to its
            // default branch and the invalid date-part error.
            int partIndex = -1;

            // ToLower uses the current culture, and the name is converted again on the next line
            // for the lookup itself.
            if (DateNameFunction.datePartMap.ContainsKey(Converter.q(b[0], null).ToLower())) {
                partIndex = (int) ((int?) DateNameFunction.datePartMap.C(Converter.q(b[0], null).ToLower()));
            }

            // Numeric parts come back as unpadded text through string.Concat, so a day value of 5
            // gives "5", not "05".
            switch (partIndex) {
                case 0:
                    return string.Concat(d.W());
                case 1:
                    // The quarter is computed with integer division: a value v from q() gives ((v
                    // - 1) / 3) + 1. For example, 5 gives 4 / 3 + 1 = 2 and 12 gives 11 / 3 + 1 =
                    // 4.
                    return string.Concat(((d.q() - 1) / 3) + 1);
                case 2:
                    return d.ss("MMMM");
                case 3:
                    return string.Concat(d.B());
                case 4:
                    return string.Concat(d.I());
                case 5:
                    // Week numbers come from a fixed GregorianCalendar using
                    // CalendarWeekRule.FirstDay with Sunday as the first weekday. If 1 January is
                    // a Wednesday, 1–3 January are week 1 and Sunday 4 January starts week 2. No
                    // datefirst argument is read here, unlike in DATEPART.
                    GregorianCalendar greg = new GregorianCalendar();
                    return string.Concat(greg.GetWeekOfYear(d.tf(), System.Globalization.CalendarWeekRule.FirstDay, System.DayOfWeek.Sunday));
                case 6:
                    return d.ss("dddd");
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

                // Reached for every name missing from the map, because partIndex is then still -1.
                default:
                    throw SqlErrors.r("Function", SqlErrors.W("Invalid date-part string.", new object[0]));
            }
        }
    }
}
