/*
 * Truncates a date to the start of a unit named by an upper-case code such as YYYY, Q, MM, WW or
 * HH24, with DD (day) as the default when only the date is given. Invoke converts the date through
 * GetOrConvertNode and looks the code up in a table that the static constructor fills once. It
 * then hands both to the public static Truncate, which builds a new value with every field below
 * the unit reset.
 */
using System;

namespace QueryRewriting {
    class DateTruncFunction : ScalarFunctionBase {
        /// <summary>
        /// Several codes share one unit, such as CC and SCC or the seven year spellings; no key
        /// maps to Second, Millisecond or Week.
        /// </summary>
        static LookupTable<String, DatePart> partMap; 
        static DateTruncFunction() {
            partMap = new LookupTable<String, DatePart>();
            partMap.Put("CC", DatePart.CenturyStart); 
            partMap.Put("SCC", DatePart.CenturyStart);
            partMap.Put("SYYYY", DatePart.Year); 
            partMap.Put("YYYY", DatePart.Year);
            partMap.Put("YEAR", DatePart.Year); 
            partMap.Put("SYEAR", DatePart.Year);
            partMap.Put("YYY", DatePart.Year);
            partMap.Put("YY", DatePart.Year);
            partMap.Put("Y", DatePart.Year);
            partMap.Put("Q", DatePart.Quarter);
            partMap.Put("MONTH", DatePart.Month); 
            partMap.Put("MON", DatePart.Month);
            partMap.Put("MM", DatePart.Month);
            partMap.Put("RM", DatePart.Month);
            partMap.Put("WW", DatePart.WeekOfYear);
            partMap.Put("W", DatePart.WeekOfMonth);
            partMap.Put("DDD", DatePart.Day);
            partMap.Put("DD", DatePart.Day);
            partMap.Put("J", DatePart.Day);
            partMap.Put("DAY", DatePart.StartOfWeek); 
            partMap.Put("DY", DatePart.StartOfWeek);
            partMap.Put("D", DatePart.StartOfWeek);
            partMap.Put("HH", DatePart.Hour);
            partMap.Put("HH12", DatePart.Hour);
            partMap.Put("HH24", DatePart.Hour);
            partMap.Put("MI", DatePart.Minute);
        }
        public DateTruncFunction() : base("DATE_TRUNC", 6, 1, 2) { }
        public override object Invoke(EvaluationContext context, object[] args) {
            ValidateArgumentCount(args);
            object value = args[0];
            if (this.IsValidArgument(value))
                return null;
            DateTimeParameterValue date = this.GetOrConvertNode(context, value, new DateTimeParameterValue());
            String partName = null;
            if (args.Length > 1) {
                partName = ScalarFunctionBase.ValueConverter.ToStringValue(args[1], null);
            }
            else {
                partName = "DD";
            }
            DatePart part = 0;
            // The code is looked up exactly as given, without changing its case; a code not in the
            // table leaves part at enum value 0.
            if (partMap.ContainsKey(partName)) {
                part = partMap.Get(partName);
            }
            return DateTruncFunction.Truncate(date, part, this.GetName());
        }
        /// <summary>
        /// Each case builds a new value, and the week cases shift the object returned by Clone
        /// rather than the argument reference.
        /// </summary>
        public static DateTimeParameterValue Truncate(DateTimeParameterValue date, DatePart part, String functionName) {
            DateTimeParameterValue result;
            switch (part) {
                case DatePart.CenturyStart: {
                    int year = date.GetYear();
                    // Centuries are taken to start in year 01: 2024 gives 2001 and 2000 gives
                    // 1901; years up to 99 are used unchanged.
                    if (year > 99) {
                        int century = (year - 1) / 100;
                        year = (century * 100) + 1;
                    }
                    result = new DateTimeParameterValue(year, 1, 1, 0, 0, 0);
                    break;
                }
                case DatePart.Year: {
                    result = new DateTimeParameterValue(date.GetYear(), 1, 1, 0, 0, 0);
                    break;
                }
                case DatePart.Quarter: {
                    int month = date.GetMonth();
                    // month - (month - 1) % 3 goes back to the first month of the quarter: 8 - 7 %
                    // 3 = 7, and months 1, 4, 7 and 10 stay as they are.
                    result = new DateTimeParameterValue(date.GetYear(), month - (month - 1) % 3, 1, 0, 0, 0);
                    break;
                }
                case DatePart.Month: {
                    result = new DateTimeParameterValue(date.GetYear(), date.GetMonth(), 1, 0, 0, 0);
                    break;
                }
                case DatePart.WeekOfYear: {
                    date = (DateTimeParameterValue) date.Clone();
                    DateTimeParameterValue firstOfYear = new DateTimeParameterValue(date.GetYear (), 1, 1, 0, 0, 0);
                    // Moves back to the nearest day on or before the date that has the same
                    // weekday as Jan 1, and adding 7 keeps the % operand non-negative. Example:
                    // Jan 1 at index 2 and the date at index 1 give (1 - 2 + 7) % 7 = 6 days back.
                    date.AddDays(-((date.GetDayOfWeek() - firstOfYear.GetDayOfWeek() + 7) % 7));
                    result = new DateTimeParameterValue(date.GetYear(), date.GetMonth(), date.GetDay(), 0, 0, 0);
                    break;
                }
                case DatePart.WeekOfMonth: {
                    date = (DateTimeParameterValue) date.Clone();
                    DateTimeParameterValue firstOfMonth = new DateTimeParameterValue(date.GetYear (), date.GetMonth(), 1, 0, 0, 0);
                    // Same as WeekOfYear, but aligned to the weekday of the first day of the
                    // month.
                    date.AddDays(-((date.GetDayOfWeek() - firstOfMonth.GetDayOfWeek() + 7) % 7));
                    result = new DateTimeParameterValue(date.GetYear(), date.GetMonth(), date.GetDay(), 0, 0, 0);
                    break;
                }
                case DatePart.Day: {
                    result = new DateTimeParameterValue(date.GetYear(), date.GetMonth(), date.GetDay(), 0, 0, 0);
                    break;
                }
                case DatePart.StartOfWeek: 
                case DatePart.Week: {
                    date = (DateTimeParameterValue) date.Clone();
                    // Goes back GetDayOfWeek days, to the day whose index is 0.
                    date.AddDays(-date.GetDayOfWeek());
                    result = new DateTimeParameterValue(date.GetYear(), date.GetMonth(), date.GetDay(), 0, 0, 0);
                    break;
                }
                case DatePart.Hour: {
                    result = new DateTimeParameterValue(date.GetYear(), date.GetMonth(), date.GetDay(), date.GetHour(), 0, 0);
                    break;
                }
                case DatePart.Minute: {
                    result = new DateTimeParameterValue(date.GetYear(), date.GetMonth(), date.GetDay(), date.GetHour(), date.GetMinute(), 0);
                    break;
                }
                case DatePart.Second: {
                    result = new DateTimeParameterValue(date.GetYear(), date.GetMonth(), date.GetDay(), date.GetHour(), date.GetMinute(), date.GetSecond());
                    break;
                }
                case DatePart.Millisecond: {
                    // Keeps the time down to milliseconds by using the seven-part constructor.
                    result = new DateTimeParameterValue(date.GetYear(), date.GetMonth(), date.GetDay(), date.GetHour(), date.GetMinute(), date.GetSecond(), date.GetMillisecond());
                    break;
                }
                default: {
                    throw FunctionErrors.CreateException("Function", 
                                 "Function '{0}': Invalid date-part string.",
                                 functionName);
                }
            }
            return result;
        }
    }
}
